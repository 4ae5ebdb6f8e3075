/*
 * Runs the daily-reward cycle over the DailyReward tiles under this object. After a save load it
 * reads the last claim time and day from the aux save. It sets the reward time to last claim plus
 * RewardInterval and the reset time to reward time plus ResetInterval, then configures the tiles
 * and the claim UI. Each frame, Update switches between countdown and claim prompt, and returns to
 * day 1 once the reset time has passed. ClaimReward pays the current day, advances the day with
 * wraparound and saves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Globalization;


public class RewardManager : MonoBehaviour
{

    [Header("Reward Setup")]
    public int _currentRewardDay;
    public TimeInterval RewardInterval;
    public TimeInterval ResetInterval; 
    bool _isAvaliable;


    [Header ("Window UI")]
    public Button ClaimButton;
    public TextMeshProUGUI TimeRemainingText;
    public TextMeshProUGUI ClaimText; 
    Animator _windowAnimator;


    [Header("GiftboxButton UI")]

    public Button GiftBox;
    public Animator _shineAnimator;
    Animator _buttonAnimator;


    //private
    DateTime _lastClaimedTime;
    DateTime _rewardTime;
    DateTime _resetTime;
    TimeSpan _remaingTime;
    TimeSpan _timeUntilReset;

    List<DailyReward> DailyRewards; 

   



    void Awake ()
    {
        DailyRewards = new List<DailyReward>();
        // Passing true also collects inactive children, so tiles inside a hidden window are
        // included.
        GetComponentsInChildren(true, DailyRewards);
        _windowAnimator = GetComponent<Animator>();
        _buttonAnimator = GiftBox.GetComponent<Animator>();
        SaveManager.onFileLoad += _onLoad;
    }

    void Update()
    {
        _remaingTime = _rewardTime - DateTime.UtcNow;
        _isClaimAvaliable(_remaingTime.Ticks < 0);

        _timeUntilReset = _resetTime - DateTime.UtcNow;
        // While the reset time stays in the past, this runs every frame, setting day 1 and
        // refreshing the tiles until new reward times are set.
        if(_timeUntilReset.Ticks < 0)
        {
            _resetRewards();
        }
    }

    void _onLoad()
    {
        _initilizeRewardTime();
        _SetRewardTimes();
        _configureDailyRewardUI();
        _initilizeAvaliability();

    }

    void _initilizeRewardTime ()  // loads the saved claim time and day; without a saved time the reward time is set to utcnow
    {
        // _onLoad calls _SetRewardTimes right after this, which replaces this value with times
        // based on the current _lastClaimedTime.
        if(!_loadDateTime())
        {
            _rewardTime = DateTime.UtcNow;
        }
    }


    void _configureDailyRewardUI()
    {
        for (int i = 0; i < DailyRewards.Count; i++)
        {
            // Example with current day 3: days 1 and 2 show as claimed, day 3 gets the arrow, and
            // later days show as unclaimed.
            DailyRewards[i].CurrentReward = DailyRewards[i].RewardDay == _currentRewardDay;
            if (DailyRewards[i].RewardDay < _currentRewardDay)
            {
                DailyRewards[i].Claimed = true;
            }
            else
            {
                DailyRewards[i].Claimed = false;
            }
        }
    }

    public void ClaimReward()
    {
        for (int i = 0; i < DailyRewards.Count; i++)
        {
            if (_currentRewardDay == DailyRewards[i].RewardDay)
            {
                 DailyReward reward  = DailyRewards[i];
                reward.Claimed = true;
                GameManager.Instance.CurrencyManager.ChangeCoins(reward.RewardAmount);
                Debug.Log(reward.RewardDay + " has been claimed");
            }
        }
        // Example with seven tiles: claiming day 7 moves to day 8, which exceeds the count and
        // wraps to 1.
        _currentRewardDay += 1;
        if (_currentRewardDay > DailyRewards.Count)
        {
            _currentRewardDay = 1;
        }
        _lastClaimedTime = DateTime.UtcNow;
        _saveDateTime();
        _SetRewardTimes(); 
    }

    void _resetRewards()
    {
        _currentRewardDay = 1;
        _configureDailyRewardUI();
    }

    void _SetRewardTimes()
    {
        // Example: with both intervals set to one day and a claim at noon, the reward is due at
        // noon the next day and the reset falls at noon the day after.
        TimeSpan rewardTimeSpan = new TimeSpan(RewardInterval.Days, RewardInterval.Hours, RewardInterval.Minutes, RewardInterval.Seconds);
        TimeSpan resetTimeSpan = new TimeSpan(ResetInterval.Days, ResetInterval.Hours, ResetInterval.Minutes, ResetInterval.Seconds);
        _rewardTime = _lastClaimedTime.Add(rewardTimeSpan);
        _resetTime = _rewardTime.Add(resetTimeSpan);
    }

    void _initilizeAvaliability() // used by onload when launching game
    {
        _remaingTime = _rewardTime - DateTime.UtcNow;
        _isAvaliable = _remaingTime.Ticks < 0;
        ClaimText.gameObject.SetActive(_isAvaliable);
        TimeRemainingText.gameObject.SetActive(!_isAvaliable);
        ClaimButton.interactable = _isAvaliable;
        _buttonAnimator.SetBool("isAvaliable", _isAvaliable);
        _shineAnimator.SetBool("isAvaliable", _isAvaliable);
    }

    void _isClaimAvaliable(bool avaliable)
    {
        // The UI and animators change only when availability flips, even though this runs every
        // frame. Becoming available also refreshes the tiles.
        if (_isAvaliable != avaliable)
        {
            _isAvaliable = avaliable;
            ClaimText.gameObject.SetActive(avaliable);
            TimeRemainingText.gameObject.SetActive(!avaliable);
            ClaimButton.interactable = avaliable;
            _buttonAnimator.SetBool("isAvaliable", avaliable);
            _shineAnimator.SetBool("isAvaliable", _isAvaliable);
            
            if (avaliable)
            {
                _configureDailyRewardUI();
            }
        }

        if (!avaliable)
        {
            // Rounds up to whole seconds, so 3725.2 seconds left shows 01:02:06. TotalHours folds
            // days into the hour field, so 26 hours shows 26:00:00.
            TimeSpan shownTime = TimeSpan.FromSeconds(Math.Ceiling(_remaingTime.TotalSeconds));
            TimeRemainingText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)shownTime.TotalHours, shownTime.Minutes, shownTime.Seconds);
        }
    }

    bool _loadDateTime ()
    {

        _currentRewardDay = GameManager.Instance.SaveManager.currentAuxSave.CurrentRewardDay;
        string LastClaimedTime = GameManager.Instance.SaveManager.currentAuxSave.DailyRewardClaimedTime;
        if (!string.IsNullOrEmpty(LastClaimedTime))
        {
            // Parsed with the invariant culture to match the string written by _saveDateTime.
            _lastClaimedTime = DateTime.Parse(LastClaimedTime, CultureInfo.InvariantCulture);
            return true;
        } else
        {
            return false;
        }
    }

    void _saveDateTime()    //called in ClaimReward
    {
        GameManager.Instance.SaveManager.currentAuxSave.DailyRewardClaimedTime = _lastClaimedTime.ToString(CultureInfo.InvariantCulture);
        GameManager.Instance.SaveManager.currentAuxSave.CurrentRewardDay = _currentRewardDay;
        GameManager.Instance.SaveManager.SaveAuxSaveFile(GameManager.Instance.SaveManager.currentAuxSave);
    }

    public void OpenRewardWindow(bool Open)
    {
        // The tiles are refreshed on both open and close.
        _windowAnimator.SetBool("isOpen", Open);
        _buttonAnimator.SetBool("isOpen", Open);
        _shineAnimator.SetBool("WindowOpen", Open);
        _configureDailyRewardUI();
        GiftBox.interactable = !Open;
    }



    [System.Serializable]
    public class TimeInterval
    {
        public int Days;
        public int Hours;
        public int Minutes;
        public int Seconds;
    }
}
