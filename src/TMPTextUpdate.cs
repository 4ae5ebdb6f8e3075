/*
 * Mirrors a legacy UI Text into the TextMeshPro component on the same object: Start hides the
 * template instantly, and Update copies its text only when it has changed since the last copy.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class TMPTextUpdate : MonoBehaviour
{

    public Text TextTemplate;
    // Use this for initialization
    private string _currentText;
    private TextMeshProUGUI _myTMP;
    void Start()
    {
        _myTMP = GetComponent<TextMeshProUGUI>();
        _currentText = _myTMP.text;
        TextTemplate.CrossFadeAlpha(0, 0, true);
    }

    // Update is called once per frame
    void Update()
    {
        if (_currentText != TextTemplate.text)
        {
            _currentText = TextTemplate.text;
            _myTMP.text = _currentText;
        }
    }
}
