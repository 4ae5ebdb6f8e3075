/*
 * One checkpoint entry shows its cloud number and its star cost, in red when saved coins fall
 * short. It remembers its list index and raises the static OnCheckpointSelected event when its
 * Toggle switches on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;


public class CheckpointUI : MonoBehaviour
{
   
    public TextMeshProUGUI CloudNumberUI;
    public TextMeshProUGUI StarCostUI;
    [HideInInspector] 
    public Toggle MyToggle;
    bool _isSelected;
    int _index;
    Animator _myAnimator;


    public delegate void CheckpointSelected (CheckpointUI SelectedCheckpoint);
    public static event CheckpointSelected OnCheckpointSelected;

    public int ListIndex
    {
        get { return _index; }
    }

    private void Awake()
    {
        MyToggle = GetComponent<Toggle>();
        MyToggle.onValueChanged.AddListener(_toggleSelection);
        _myAnimator = GetComponent<Animator>();
    }

    public void ConfigureUIElement (int CloudNumber, int StarCost, int Index)
    {
        CloudNumberUI.text = CloudNumber.ToString();
        
        StarCostUI.text = StarCost.ToString();
        // Example: a cost of 10 with 7 coins shows red, and a cost of 7 with 7 coins shows white,
        // because only a strictly higher cost counts as unaffordable.
        if (StarCost > GameManager.Instance.SaveManager.currentSave.Coins)
        {
            StarCostUI.color = Color.red;
        }
        else
        {
            StarCostUI.color = Color.white;
        }
        _index = Index;
    }

    void _toggleSelection (bool Selected)
    { 
       _myAnimator.SetBool("isSelected", Selected);
        _isSelected = Selected;

        // Only switching on raises the event; switching off just updates the animator.
        if (Selected && OnCheckpointSelected != null)
        {
            OnCheckpointSelected (this);
        }
    }
    
}
