/*
 * Lays out the chain of cloud pieces the player jumps along, starting from startCloud. Start and
 * ResetMap return every active piece with ResetCloud, give the start cloud the chosen number (1 by
 * default) and build the first batch from it. GenerateNextBatch first resets active pieces
 * numbered below the current score, then asks the given piece to place the next ones. ContinueMap
 * resets only the cloud under the player's current placer. Instance looks the component up when
 * unset and caches it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudGenerator : MonoBehaviour
{
    [Header("Map Pieces")]
    public CloudPlacer startCloud;
    public List<GameObject> CloudList;
    public List<GameObject> ActiveCloudList;
    public int batchSize = 5;

    [HideInInspector]
    public CloudPlacer endcloud;

    private static CloudGenerator _instance;

    public static CloudGenerator Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<CloudGenerator>();
            }

            return _instance;
        }
    }

    void Start()
    {
        ResetMap();
    }

    public void GenerateNextBatch(CloudPlacer start, int number, int size, bool isFirstSet)
    {
        // pieces the player has left behind go back to the pool
        foreach (GameObject piece in ActiveCloudList.ToArray())
        {
            if (piece.GetComponent<CloudPlacer>().currentNumber < GameManager.Instance.ScoreManager.Score)
            {
                piece.GetComponent<CloudPlacer>().ResetCloud();
            }
        }

        start.GenerateNextPiece(size, number, GameManager.Instance.Player, isFirstSet);
    }

    public void ResetMap()
    {
        ResetMap(1);
    }

    public void ResetMap(int CloudNumber)
    {
        foreach (GameObject piece in ActiveCloudList.ToArray())
        {
            piece.GetComponent<CloudPlacer>().ResetCloud();
        }

        startCloud.currentNumber = CloudNumber;
        startCloud.cloud.ResetCloud();
        GenerateNextBatch(startCloud, CloudNumber, batchSize, true);
    }

    public void ContinueMap()
    {
        GameManager.Instance.Player.GetCurrentCloudPlacer().cloud.ResetCloud();
    }
}
