using UnityEngine;

public class HUD : MonoBehaviour
{
    void Awake()
    {

    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PauseButton()
    {
        GameManager.Instance.PauseGame();
    }

}
