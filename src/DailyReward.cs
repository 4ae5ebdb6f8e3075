/*
 * One day's reward tile. Setting Claimed shows or hides its claimed overlay, and setting
 * CurrentReward shows or hides its arrow; RewardManager sets both by comparing RewardDay with its
 * current day.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailyReward : MonoBehaviour
{
  
    public int RewardDay;
    public int RewardAmount;
    public GameObject ClaimedUI;

    bool _claimed;
    bool _currentReward;
    Image Background;
    public GameObject Arrow;
    #region

    /// <summary>
    /// The setter updates ClaimedUI on every assignment, even when the value is unchanged.
    /// </summary>
    public bool Claimed
    {  
        get
        { return _claimed;
        }
        set
        {
            _claimed = value;
            _toggleClaimedUI(_claimed);
        }
    }

    public bool CurrentReward
    {
        get
        {
            return _currentReward;
        }
        set
        {
            _currentReward = value;
            _toggleCurrentRewardUI(_currentReward);
        }
    }


    #endregion

    private void Awake()
    {
        Background = GetComponent<Image>();
    }

    void _toggleClaimedUI (bool isClaimed)
    {
        if (isClaimed)
        {
            ClaimedUI.SetActive(true);
        }
        else
        {
            ClaimedUI.SetActive(false);
        }

    }

    void _toggleCurrentRewardUI (bool isCurrentReward)
    {
        Arrow.SetActive(isCurrentReward);
    }
}
