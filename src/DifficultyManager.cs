/*
 * Raises difficulty as the score grows. Each score update advances counters that raise the
 * difficulty level every IncreaseDifficultyCount clouds and raise the star spawn chance toward a
 * cap. Every FrequencyOfValueIncrease clouds, star value goes up through static events that Star
 * listens to. The level scales cloud move and sink speeds, each capped, and limits movement
 * patterns to the levels unlocked so far. SetDifficulty jumps ahead for a checkpoint start, and a
 * game reset restores starting values.
 */
using System.Collections.Generic;
using UnityEngine;

public class DifficultyManager : MonoBehaviour
{

    public delegate void SpawnStar(float SpawnRate);
    public delegate void IncreaseStarValue(int starValue);
    public static event SpawnStar OnSpawnStar;
    public static event IncreaseStarValue OnStarValueIncrease;

    [Header("Difficulty Variables")]
    public int CurrentDifficulty;
    public int IncreaseDifficultyCount;
    int CurrentCount;

    public float CloudMoveIncreaseFactor;

    public float CloudSinkDefaultSpeed;
    public float CloudSinkIncreaseFactor;
    public float CloudSinkMaxSpeed;
    public float CloudMoveMaxSpeed;

    public float CurrentSinkSpeed;

    [Header("Movement Patterns")]
    public List<DifficultyLevel> DifficultyLevelList;

    [Header("Star Patterns")]
    public float StarSpawnStartRate;
    public float StarSpawnRateIncrease;
    public float StarSpawnMaxRate;

    public int FrequencyOfValueIncrease;
    public int ValueIncreaseAmount;
    private int _starValueCounter;

    private float _currentRate;

    [Header("Speed Setting Variables")]
    public float CloudMoveDefaultSpeed = 0.2f;

    void Awake()
    {
        // Start calls ResetDifficulty, which sets this same value again.
        _currentRate = StarSpawnStartRate;
        ScoreManager.onScoreUpdate += DifficultyIncreaseCounter;
        GameManager.OnGameReset += ResetDifficulty;
    }
    void Start()
    {
        ResetDifficulty();
    }
    // Update is called once per frame
    void Update()
    {
    }

    void DifficultyIncreaseCounter()
    {
        CurrentCount += 1;
        _starValueCounter += 1;
        // Example: with IncreaseDifficultyCount 5, difficulty rises on the 5th, 10th and 15th
        // update. A count of 0 throws DivideByZeroException.
        if (CurrentCount % IncreaseDifficultyCount == 0)
        {
            IncreaseDifficulty();
        }
        _increaseStarSpawnRate();

        //star collectible value changes
        if(_starValueCounter >= FrequencyOfValueIncrease)
        {
            _starValueCounter = 0;
            OnStarValueIncrease(ValueIncreaseAmount);
        }

        //do not spawn stars on first cloud
        if(CurrentCount>1)
        {
            OnSpawnStar(_currentRate);
        }
    }

    public void SetDifficulty(int CloudNumber)
    {
        // CurrentCount briefly holds the target level here. Example: cloud 23 with count 5 and
        // frequency 10 gives level 4, adds 2 * ValueIncreaseAmount to star value, and steps the
        // spawn rate 23 times.
        CurrentCount = CloudNumber / IncreaseDifficultyCount;
        _starValueCounter = CloudNumber / FrequencyOfValueIncrease;

        IncreaseDifficulty(CurrentCount);
        OnStarValueIncrease(ValueIncreaseAmount* _starValueCounter);

        for (int i = 0; i < CloudNumber; i++)
        {
            _increaseStarSpawnRate();
        }

        // Both counters restart at zero, so later increases count from the checkpoint. After cloud
        // 23 with count 5, the next level comes 5 updates later.
        CurrentCount = 0;
        _starValueCounter = 0;
    }

    void _increaseStarSpawnRate()
    {
        // The check runs before adding, so the rate can pass StarSpawnMaxRate by up to one step.
        if(_currentRate< StarSpawnMaxRate)
        {
            _currentRate += StarSpawnRateIncrease;
        }
    }

    public int RandomMovementPattern()
    {
        int _maxLevel = 1;
        //checks to ensure there are enough difficulties implamented
        if (CurrentDifficulty > DifficultyLevelList.Count)
        {
            _maxLevel = DifficultyLevelList.Count;
        }
        else
        {
            _maxLevel = CurrentDifficulty;
        }

        // chooses a difficulty
        DifficultyLevel _difficultyLevel = DifficultyLevelList[Random.Range(0, _maxLevel)];

        //chooses a movment pattern from selected difficulties
        return _difficultyLevel.MovementPatterns[Random.Range(0, _difficultyLevel.MovementPatterns.Length)];
    }

    public float DifficultySpeed()
    {
        // Example: default 0.2, factor 0.1, difficulty 3 gives 0.2 + 0.2 * 0.3 = 0.26, then the
        // value is capped at CloudMoveMaxSpeed.
        float difficultySpeed = CloudMoveDefaultSpeed + (CloudMoveDefaultSpeed * (CurrentDifficulty * CloudMoveIncreaseFactor));

        if(difficultySpeed>= CloudMoveMaxSpeed)
        {
            difficultySpeed = CloudMoveMaxSpeed;
        }

        return difficultySpeed;
    }

    public void SinkSpeedIncrease()
    {
        // Uses the same linear formula as DifficultySpeed, but stores the result instead of
        // returning it.
        CurrentSinkSpeed = CloudSinkDefaultSpeed + (CloudSinkDefaultSpeed * (CurrentDifficulty * CloudSinkIncreaseFactor));

        if(CurrentSinkSpeed>= CloudSinkMaxSpeed)
        {
            CurrentSinkSpeed = CloudSinkMaxSpeed;
        }
    }

    public void IncreaseDifficulty()
    {
        CurrentDifficulty += 1;
        SinkSpeedIncrease();
    }

    /// <summary>
    /// Sets the level directly rather than stepping it; SetDifficulty uses this.
    /// </summary>
    public void IncreaseDifficulty(int Difficulty)
    {
        CurrentDifficulty = Difficulty;
        SinkSpeedIncrease();
    }

    void ResetDifficulty()
    {
        _currentRate = StarSpawnStartRate;
        CurrentCount = 0;
        _starValueCounter = 0;
        CurrentDifficulty = 0;
        // At difficulty 0 this equals what SinkSpeedIncrease would compute.
        CurrentSinkSpeed = CloudSinkDefaultSpeed;
    }

    [System.Serializable]
    public class DifficultyLevel
    {
        public int[] MovementPatterns;
    }
}
