/*
 * Tracks the current run's score and the record loaded from the save. The record is persisted
 * through SaveManager whenever the score passes it, and static events fire on score changes and
 * resets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;



public class ScoreManager : MonoBehaviour
{
    [Header("Scores")]
    public int Score;
    public int Record;
    public RecordRainbow recordRainbow;
    public bool isNewRecordSet = false;

    public delegate void ScoreUpdate ();
    public static event ScoreUpdate onScoreUpdate;

    public delegate void ScoreReset();
    public static event ScoreReset onResetScore;

    void Awake()
    {
        SaveManager.onFileLoad += LoadScore;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void IncrementScore (int value)
    {
        Score = Score + value;
        UpdateHighScore();
        onScoreUpdate(); 
    }

    public void UpdateHighScore()
    {
        // Strictly greater, so tying the record neither saves it nor sets isNewRecordSet.
        if (Score > Record)
        {
            Record = Score;
            isNewRecordSet = true;
            Debug.Log("new record");
            GameManager.Instance.SaveManager.UpdateRecordScore(Record);
        }
    }

    public void ResetScore()
    {
        Score = 0;
        onResetScore();
        
    }

    /// <summary>
    /// Unlike IncrementScore, this sets the score without a record check.
    /// </summary>
    public void SetScore(int CloudNumber)
    {
        Score = CloudNumber;
        onScoreUpdate();
    }

    void LoadScore()
    {
        Record = GameManager.Instance.SaveManager.currentSave.RecordScore;
    }

  
    public void PlaceRainbow (CloudPlacer cloud, int currentNumber)
    {
        // Once isNewRecordSet is true, the rainbow marker at the old record's cloud is no longer
        // placed.
        if (!isNewRecordSet)
        {
            if (currentNumber == Record)
            {
                recordRainbow.ActivateRainbow(cloud.transform.position);
            }
        }
        else
        {

        }
    }



}
