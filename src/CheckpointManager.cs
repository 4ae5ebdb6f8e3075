/*
 * Builds the checkpoints a player can start from: one every CheckpointInterval clouds, from 0 up
 * to the stored record. Each is priced in stars using the single Star in the scene and the
 * difficulty settings. Awake finds the Star before Start builds the list. OnUpdateCheckPoints
 * listeners are told after every rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    public delegate void UpdateCheckpoints();
    public static event UpdateCheckpoints OnUpdateCheckPoints;

    public List<Checkpoint> AvaliableCheckpoints;
    private Star StarObject;

    public int CheckpointInterval=10;
    public int CostStarCollectsPerCheckpoint = 3;

    void Awake()
    {
        _assignStarObject();
    }

    void Start()
    {
      _calculateAvaliableCheckpoints();
    }

  public void _calculateAvaliableCheckpoints()
  {
      AvaliableCheckpoints.Clear();
      int _record = GameManager.Instance.ScoreManager.Record;
      // Example: record 25 with interval 10 gives checkpoints at 0, 10 and 20. Cloud 0 is always
      // included, even with a record of 0.
      for (int i = 0; i <= _record; i += CheckpointInterval)
      {
          Checkpoint temp = new Checkpoint();
          temp.CloudNumber = i;
          temp.StarCost = _calculateStarCost(i);
          AvaliableCheckpoints.Add(temp);
      }

      if(OnUpdateCheckPoints!=null)
      {
        OnUpdateCheckPoints();
      }
  }

  int _calculateStarCost(int CloudNumber)
    {
        // Starting from the beginning costs nothing.
        if (CloudNumber == 0)
        {
            return 0;
        }

        int StarValueIncreaseFrequency = GameManager.Instance.DifficultyManager.FrequencyOfValueIncrease;
        int StarValueAmountIncrease = GameManager.Instance.DifficultyManager.ValueIncreaseAmount;

        // Integer division raises the value only at whole multiples of the frequency. Example:
        // starting value 1, frequency 5, increase 2, cloud 10 gives 1 + (10/5)*2 = 5, then 5 * 3
        // collects = 15 stars.
        int CurrentStarValue = StarObject.StartingStarValue + (CloudNumber/StarValueIncreaseFrequency) * StarValueAmountIncrease;

        return CurrentStarValue * CostStarCollectsPerCheckpoint;

    }


    void _assignStarObject()
    {
        Star[] temp = FindObjectsOfType<Star>();
        // StarObject is assigned only when exactly one Star is found. With none or several, an
        // error is logged and it stays unassigned.
        if(temp.Length<1)
        {
            Debug.LogError("Game Has no StarObject");
        }else if(temp.Length==1)
        {
            StarObject = temp[0];
        }else
        {
            Debug.LogError("Game has waay too many StarObjects");
        }
    }



  [System.Serializable]
  public class Checkpoint
  {
    public int CloudNumber;
    public int StarCost;
  }
}
