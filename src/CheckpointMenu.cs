/*
 * Builds the list of checkpoint entries from the CheckpointManager's available checkpoints and
 * starts a run from the chosen one. Awake subscribes to two static events. A checkpoint update
 * reuses or creates one CheckpointUI per checkpoint index. A selection records the entry, slides
 * the content horizontally toward it, and enables Play only when saved coins cover its star cost.
 * StartGameFromCheckpoint then deducts that cost and starts at the checkpoint's cloud number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class CheckpointMenu : MonoBehaviour
{
    

    public GameObject ContentParent;
    public float SelectTransitionTime;
    public CheckpointUI CheckpointUIPrefab;
    public AudioSource SelectAudio;
    public CheckpointUI SelectedCheckpoint;
    public Button PlayButton;
    /// <summary>
    /// Kept in step with AvaliableCheckpoints: element i shows checkpoint i, and its ListIndex
    /// points back into that list.
    /// </summary>
    public List<CheckpointUI> CheckpointUIElements;
    
    private void Awake()
    {
        CheckpointManager.OnUpdateCheckPoints += _updateCheckpoingUIElements;
        CheckpointUI.OnCheckpointSelected += _configureSelectedCheckpoint;
    }

    void _updateCheckpoingUIElements()
    {
        for (int i = 0; i < GameManager.Instance.CheckpointManager.AvaliableCheckpoints.Count; i ++)
        {
            CheckpointManager.Checkpoint Checkpoint = GameManager.Instance.CheckpointManager.AvaliableCheckpoints[i];

            // Existing elements are reconfigured and only missing ones are instantiated. If the
            // checkpoint list shrinks, surplus elements stay in this list with their old data.
            if (CheckpointUIElements.Count > i)
            {
                CheckpointUIElements[i].ConfigureUIElement(Checkpoint.CloudNumber, Checkpoint.StarCost, i);
                CheckpointUIElements[i].transform.SetSiblingIndex(i);
                CheckpointUIElements[i].gameObject.name = "CheckpointUI " + i;
                

            }
            else
            {
                CheckpointUI CheckpoinUI = Instantiate(CheckpointUIPrefab, ContentParent.transform);

                CheckpoinUI.ConfigureUIElement(Checkpoint.CloudNumber, Checkpoint.StarCost, i);
                CheckpoinUI.transform.SetSiblingIndex(i);
                CheckpoinUI.gameObject.name = "CheckpointUI " + i;
                // Joining the menu's ToggleGroup keeps at most one checkpoint toggle on at a time.
                CheckpoinUI.MyToggle.group = GetComponent<ToggleGroup>();
                CheckpointUIElements.Add(CheckpoinUI);
            }
        }
    }

    public void StartGameFromCheckpoint()
    {
        // With nothing selected, the first element is used, so at least one element must exist.
        if(SelectedCheckpoint == null)
        {
            SelectedCheckpoint = CheckpointUIElements[0];
        }
         
        int index = SelectedCheckpoint.ListIndex;
        int CloudNumber = GameManager.Instance.CheckpointManager.AvaliableCheckpoints[index].CloudNumber;
        GameManager.Instance.CurrencyManager.ChangeCoins(-GameManager.Instance.CheckpointManager.AvaliableCheckpoints[index].StarCost);
        GameManager.Instance.Menu.StartGame(CloudNumber);       
    }

    void _configureSelectedCheckpoint(CheckpointUI pSelectedCheckpoint)
    {
        SelectedCheckpoint = pSelectedCheckpoint;
        // Stops a slide still in progress so a new selection starts moving from the current
        // position.
        StopAllCoroutines();
        StartCoroutine(SetContentPosition(ContentParent.GetComponent<RectTransform>(), pSelectedCheckpoint.GetComponent<RectTransform>()));
        // Example: a cost of 5 stars with 3 saved coins disables Play; with 5 or more coins it is
        // enabled.
        PlayButton.interactable = GameManager.Instance.CheckpointManager.AvaliableCheckpoints[SelectedCheckpoint.ListIndex].StarCost <= GameManager.Instance.SaveManager.currentSave.Coins;
        SelectAudio.Play();
    }

    IEnumerator SetContentPosition (RectTransform Content, RectTransform SelectedUI)
    {
        Vector3 Origin = Content.anchoredPosition;
        Vector3 Target = SelectedUI.anchoredPosition;

        for (float elapsedTime = 0f; elapsedTime < SelectTransitionTime; elapsedTime += Time.deltaTime)
        {
            // Only x moves, toward the negated x of the selected entry, and y is forced to zero.
            // The lerp fraction stays below 1 inside the loop, so the last frame lands near the
            // target rather than exactly on it.
            Vector3 NewVector = new Vector3(Mathf.Lerp(Origin.x, -Target.x, elapsedTime / SelectTransitionTime), 0f, 0f);
            Content.anchoredPosition = NewVector;
            yield return null;
        }

        StopAllCoroutines();
    }

}
