/*
 * Chains pooled cloud pieces into a course. Each CloudPlacer picks one of its allowedPieces at
 * random and pulls an inactive pooled object with a matching idName from
 * CloudGenerator.Instance.CloudList. It places that object at the chosen offset, numbers it one
 * higher than itself, and recurses until the batch count runs out, leaving the last piece as
 * CloudGenerator.Instance.endcloud. Each placed piece sets up its child CloudPicker objects, which
 * decide whether it shows a checkpoint cloud or a random one. ResetCloud returns a piece to the
 * pool by deactivating it and taking it out of ActiveCloudList.
 */
using System.Collections.Generic;
using UnityEngine;


public class CloudPlacer : MonoBehaviour
{
    /// <summary>
    /// A possible successor: the pooled cloud template, matched by idName, and where to put it
    /// relative to this piece's position.
    /// </summary>
    [System.Serializable]
    public class AllowedPieces
    {
        public CloudPlacer cloud;
        public Vector2 RelativeOffset;
    }
    public List<AllowedPieces> allowedPieces;

    public BoxCollider2D triggerPiece;
    public int triggerIndex;

    /// <summary>
    /// The successor chosen by the last GenerateNextPiece call; setNextPiecePosition reads its
    /// offset again, so it needs a generation to have run first.
    /// </summary>
    private AllowedPieces allowedPiece;
    private Animator _movementAnimator;

    [HideInInspector]
    public CloudPlacer myNextcloud;


    public CloudPicker[] CloudPickerArray;
    public int currentNumber = 0;
    public Cloud cloud;
    public string idName;

    void Awake()
    {

        // Expects the animated child to be the first child of the first child;
        // setNextPiecePosition and ResetCloud use this Animator.
        _movementAnimator = transform.GetChild(0).GetChild(0).GetComponent<Animator>();
        // Passing true includes inactive pickers, so every copy of a template keeps the same
        // picker order and count. GenerateNextPiece relies on this when it indexes the next
        // piece's array with this piece's indices.
        CloudPickerArray = GetComponentsInChildren<CloudPicker>(true);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Reports this piece and its number to the score manager every frame.
        GameManager.Instance.ScoreManager.PlaceRainbow(this, currentNumber);
    }
    private int _randomIndex(int length)
    {
        return Random.Range(0, length);
    }
    private AllowedPieces _selectRandomMapPiece()
    {
        List<int> randomPieces = new List<int>();
        for (int i = 0; i < allowedPieces.Count; i++)
        {
            randomPieces.Add(i);
        }
        // Picks uniformly over allowedPieces, because the int form of Random.Range excludes the
        // upper bound: for 3 pieces the index is 0, 1 or 2. An empty list makes the lookup throw.
        return allowedPieces[_randomIndex(randomPieces.Count)];
    }
    public void GenerateNextPiece(int batchnumber, int previousNumber, Player player, bool isFirstSet)
    {

        allowedPiece = _selectRandomMapPiece();
        // Find returns null when no inactive pooled object with the wanted idName is left, and the
        // next line would then throw, so the pool must hold enough copies of each template.
        GameObject cloudTemp = CloudGenerator.Instance.CloudList.Find(x => x.GetComponent<CloudPlacer>().idName == allowedPiece.cloud.idName && !x.activeInHierarchy);
        cloudTemp.transform.position = new Vector3(this.transform.position.x + allowedPiece.RelativeOffset.x, this.transform.position.y + allowedPiece.RelativeOffset.y, transform.position.z);

        myNextcloud = cloudTemp.GetComponent<CloudPlacer>();
        // Numbers run on from the caller: with previousNumber 9 the new piece becomes 10.
        myNextcloud.currentNumber = previousNumber + 1;

        cloudTemp.SetActive(true);

        // Pieces placed here get false for isBadEnabled, so their fake pickers stay hidden.
        myNextcloud.InitilizeCloudPickers(false, myNextcloud.currentNumber);

        // Movement is restarted on the next piece's pickers at the same indices as this piece's
        // pickers that are active and enabled.
        for (int i = 0; i < CloudPickerArray.Length; i++)
        {
            if (CloudPickerArray[i].isActiveAndEnabled)
            {
                myNextcloud.CloudPickerArray[i].GetComponentInChildren<CloudMovement>().ResetMovement();
                myNextcloud.CloudPickerArray[i].GetComponentInChildren<CloudMovement>().StartMovement(isFirstSet);
            }
        }


        CloudGenerator.Instance.ActiveCloudList.Add(cloudTemp);
        // For example, with batchnumber 3 the first new piece sees 2, the second 1 and the third
        // 0. Each enables its trigger when that value equals the triggerIndex of the piece that
        // placed it, and the piece seeing 0 ends the chain.
        batchnumber--;
        myNextcloud.triggerPiece.gameObject.SetActive(batchnumber == this.triggerIndex);
        if (batchnumber > 0)
        {
            myNextcloud.GenerateNextPiece(batchnumber, myNextcloud.currentNumber, player, isFirstSet);

        }
        else
        {
            // The last piece of the batch is where the next batch starts, since CloudTrigger reads
            // endcloud.
            CloudGenerator.Instance.endcloud = myNextcloud;
        }
    }
    /// <summary>
    /// Sets up each picker and keeps the cloud and trigger of the last non-fake picker that
    /// returned an object. At checkpoints fake pickers are hidden; otherwise they show only when
    /// isBadEnabled is true.
    /// </summary>
    public void InitilizeCloudPickers(bool isBadEnabled, int cloudNumber)
    {
        if (_isCheckpoint(cloudNumber))
        {
            for (int i = 0; i < CloudPickerArray.Length; i++)
            {
                if (CloudPickerArray[i].isFake)
                {
                    CloudPickerArray[i].gameObject.SetActive(false);
                }
                else
                {
                    GameObject temp = CloudPickerArray[i].ActivatecheckPointCloud();
                    if (temp != null)
                    {
                        cloud = temp.GetComponent<Cloud>();
                        triggerPiece = temp.GetComponentInChildren<CloudTrigger>(true).GetComponent<BoxCollider2D>();
                        // Marks the checkpoint as already claimed when its number is below the
                        // saved record: with a record of 25, checkpoint 20 is claimed and 30 is
                        // not.
                        cloud.checkpointClaimed = (cloudNumber < GameManager.Instance.SaveManager.currentSave.RecordScore);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < CloudPickerArray.Length; i++)
            {
                if (CloudPickerArray[i].isFake)
                {
                    CloudPickerArray[i].gameObject.SetActive(isBadEnabled);
                    if (isBadEnabled)
                    {
                        CloudPickerArray[i].ActivateRandomCloud();
                    }

                }
                else
                {
                    GameObject temp = CloudPickerArray[i].ActivateRandomCloud();
                    if (temp != null)
                    {
                        cloud = temp.GetComponent<Cloud>();
                        triggerPiece = temp.GetComponentInChildren<CloudTrigger>(true).GetComponent<BoxCollider2D>();
                    }
                }
            }
        }

    }
    private bool _isCheckpoint(int CloudNumber)
    {
        // With an interval of 10, numbers 10, 20 and 30 are checkpoints and 0 is excluded. A
        // CheckpointInterval of 0 would throw DivideByZeroException.
        if (CloudNumber % GameManager.Instance.CheckpointManager.CheckpointInterval == 0 && CloudNumber != 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Resets movement on non-fake pickers only.
    /// </summary>
    public void resetMovement()
    {
        for (int i = 0; i < CloudPickerArray.Length; i++)
        {
            if (!CloudPickerArray[i].isFake)
            {
                CloudPickerArray[i].GetComponentInChildren<CloudMovement>().ResetMovement();
            }
            else
            {
            }

        }
    }

    public void setNextPiecePosition()
    {
        // Uses the animated child rather than the root, so the successor keeps the chosen offset
        // from where this piece has visibly moved. It needs a prior GenerateNextPiece to have set
        // myNextcloud and allowedPiece.
        myNextcloud.transform.position = (Vector2)_movementAnimator.transform.position + allowedPiece.RelativeOffset;
    }

    public void ResetCloud()
    {
        // Resets the animation, then removes the piece from the active list and hides it, so later
        // Find calls on the pool can reuse it.
        _movementAnimator.SetTrigger("Reset");

        CloudGenerator.Instance.ActiveCloudList.Remove(this.gameObject);
        // Number and position return to 0 so nothing from the previous use carries over.
        currentNumber = 0;
        this.gameObject.SetActive(false);
        triggerPiece.gameObject.SetActive(false);
        cloud.gameObject.SetActive(false);
        cloud.ResetCloud();
        transform.position = Vector3.zero;
        Debug.Log(this.gameObject.name + "cloud reset");
    }
}
