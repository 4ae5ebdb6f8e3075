/*
 * Keeps a TextMeshPro label showing the saved coin total. It refreshes on currency updates and on
 * save loads, and drops both handlers when destroyed.
 */
using UnityEngine;
using TMPro;

public class Currency : MonoBehaviour
{
    TextMeshProUGUI CurrencyText;


    private void Awake()
    {
        CurrencyText = GetComponent<TextMeshProUGUI>();
        CurrencyManager.OnUpdateCurrencyUI += UpdateCurrencyUI;
        SaveManager.onFileLoad += UpdateCurrencyUI;
    }

    private void OnDestroy()
    {
        CurrencyManager.OnUpdateCurrencyUI -= UpdateCurrencyUI;
        SaveManager.onFileLoad -= UpdateCurrencyUI;
    }




    // Update is called once per frame
    void Update ()
    {
		
	}

    /// <summary>
    /// The amount argument is ignored; the label always reads the total from the current save.
    /// </summary>
    public void UpdateCurrencyUI (int amount)
    {
        CurrencyText.text = GameManager.Instance.SaveManager.currentSave.Coins.ToString();
    }

    public void UpdateCurrencyUI()
    {
        CurrencyText.text = GameManager.Instance.SaveManager.currentSave.Coins.ToString();
    }
}
