/*
 * Keeps the score label in step with ScoreManager by refreshing it on score-update and reset
 * events, and passes the pause button press on to GameManager.
 */
using UnityEngine;
using TMPro;

public class HUD : MonoBehaviour
{
    public TextMeshProUGUI textScore;

    void Awake()
    {
        ScoreManager.onScoreUpdate += UpdateScoreUI;
        ScoreManager.onResetScore += UpdateScoreUI;
    }

    void UpdateScoreUI()
    {
        textScore.text = GameManager.Instance.ScoreManager.Score.ToString();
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
