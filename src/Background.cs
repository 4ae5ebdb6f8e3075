using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the background on the camera and scrolls each layer's pooled tiles left at that layer's
/// own parallax strength.
/// </summary>
public class Background : MonoBehaviour
{
    [Header("Parallax Elements")]
    public List<ParallaxElement> BackgroundLayer;
    /// <summary>
    /// PoolSize counts the template element too, so a value of 1 or less creates no clones.
    /// </summary>
    public int PoolSize;
    [Range(0, 1)]
    [Tooltip("How fast the background elements move when stationary")]
    public float ElementMoveSpeed;
    public float VerticleMoveRange;

    [Header("Parent Controls")]
    public bool HasOffset;
    private Vector3 _Offset;

    private GameObject _FollowObject;

    private void Awake()
    {
        SetFollowTarget(Camera.main.gameObject);
        // The starting world position becomes the offset, which is added only when HasOffset is
        // set.
        _Offset = transform.position;
        SetupParallaxElements();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Runs in LateUpdate so the background follows the camera position after it has moved this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        MovementHandler();
    }
    public void SetFollowTarget(GameObject Target)
    {
        //sets the follow target 
        _FollowObject = Target;
    }

    public void MovementHandler()
    {
        if (_FollowObject != null)
        {
            Move();
        }
    }
    public void Move()
    {
        //  vector3(follow.xPosition, follow.yPosition, backgroundzPosition)  
        Vector3 _targetpos = new Vector3(_FollowObject.transform.position.x, _FollowObject.transform.position.y, transform.position.z);

        if (HasOffset)
        {
            //add offset if offset == true  
            _targetpos += _Offset;
        }
        //update background position
        transform.position = _targetpos;

        for (int i = 0; i < BackgroundLayer.Count; i++)
        {
            // shifts background sprites at seperate increments to create parallax affect 
            Vector3 _ShiftLeft = new Vector3(-ElementMoveSpeed * Time.deltaTime, 0, 0) * BackgroundLayer[i].ParallaxStrength;
            //left and right shift
            BackgroundLayer[i].PoolerParent.transform.position += _ShiftLeft;

            // TransformMeasure holds the drift since the last wrap. Once it passes one tile width,
            // the parent jumps right by exactly one width so the tiles line up seamlessly. With
            // width 10, a drift of -10.01 moves the parent +10 and resets the measure.
            BackgroundLayer[i].TransformMeasure += _ShiftLeft;
            if (Mathf.Abs(BackgroundLayer[i].TransformMeasure.x) > BackgroundLayer[i].TileWidth)
            {
                //updates tile position to attach at the end of the last tile 
                BackgroundLayer[i].PoolerParent.transform.position = new Vector3(BackgroundLayer[i].PoolerParent.transform.position.x + BackgroundLayer[i].TileWidth, BackgroundLayer[i].PoolerParent.transform.position.y, BackgroundLayer[i].PoolerParent.transform.position.z);


                BackgroundLayer[i].TransformMeasure = Vector3.zero;
            }
        }
    }


    #region Object Pooling

    public void SetupParallaxElements()
    {
        for (int i = 0; i < BackgroundLayer.Count; i++)
        {
            int index = 0;
            //create background object
            BackgroundLayer[i].PoolerParent = new GameObject("Background Level " + i);
            //attach to this gameobject
            BackgroundLayer[i].PoolerParent.transform.parent = transform;


            //gets the width of background sprite
            BackgroundLayer[i].TileWidth = BackgroundLayer[i].BackgroundElement.GetComponent<Renderer>().bounds.size.x;
            //add to pool an also attach to parent 
            BackgroundLayer[i].BackgroundElementPool.Add(BackgroundLayer[i].BackgroundElement);
            BackgroundLayer[i].BackgroundElement.transform.parent = BackgroundLayer[i].PoolerParent.transform;

            for (int j = 0; j < PoolSize; j++)
            {
                // instantiate the element from the  pool and attach to parent if inside pool size 
                if (j >= BackgroundLayer[i].BackgroundElementPool.Count)
                {
                    // instantiate object at the up the right position 
                    GameObject _pieceClone = Instantiate(BackgroundLayer[i].BackgroundElement, BackgroundLayer[i].PoolerParent.transform);
                    // first gets the transform of current background piece then adds bar width to set positon for second background piece
                    _pieceClone.transform.position = CurrentPieceTransform(i, index) + new Vector3(BackgroundLayer[i].TileWidth, 0, 0);

                    BackgroundLayer[i].BackgroundElementPool.Add(_pieceClone);
                    index ++;
                }

            }
            index = 0;
        }
    }

    //set position for animation restart
    public void ResetParallaxPositions()
    {
        for (int i = 0; i < BackgroundLayer.Count; i++)
        {
            int index = 0;
            // sets the parents of each level's x position back to (0)
            BackgroundLayer[i].PoolerParent.transform.position = new Vector3(0, BackgroundLayer[i].PoolerParent.transform.position.y, BackgroundLayer[i].PoolerParent.transform.position.z);
            // set first background piece's position back to ( 0 ) 
            BackgroundLayer[i].BackgroundElementPool[0].transform.position = new Vector3(0, BackgroundLayer[i].BackgroundElementPool[0].transform.position.y, BackgroundLayer[i].BackgroundElementPool[0].transform.position.z);
            BackgroundLayer[i].TransformMeasure = Vector3.zero;
            //  sets the rest of the pooled elements to the correct position 
            for (int j = 1; j < BackgroundLayer[i].BackgroundElementPool.Count; j++)
            {
                BackgroundLayer[i].BackgroundElementPool[j].transform.position = CurrentPieceTransform(i, index) + new Vector3(BackgroundLayer[i].TileWidth, 0, 0);
                index ++;
            }
            index = 0;
        }
    }
    //gets the curent positon of the background piece 
    public Vector3 CurrentPieceTransform(int BackgroundElement, int Piece)
    {
        return BackgroundLayer[BackgroundElement].BackgroundElementPool[Piece].transform.position;
    }
    //moves the first background piece to the end of the pool
    public void TileBackgroundPiece(int LayerIndex)
    {
        //get first background piece in pool
        GameObject _selectedObject = BackgroundLayer[LayerIndex].BackgroundElementPool[0];
        // sets the position to the latest piece in the pool
        _selectedObject.transform.position = BackgroundLayer[LayerIndex].BackgroundElementPool[PoolSize - 1].transform.position + new Vector3(BackgroundLayer[LayerIndex].TileWidth, 0, 0);
        // removes first piece from pool
        BackgroundLayer[LayerIndex].BackgroundElementPool.Remove(_selectedObject);
        // updates pool of background pool
        BackgroundLayer[LayerIndex].BackgroundElementPool.Add(_selectedObject);
    }
    #endregion
    [System.Serializable]
    public class ParallaxElement
    {
        public GameObject BackgroundElement;

        [Range(0, 1)]
        [Tooltip("One equals 100% of parents movement")]
        public float ParallaxStrength;
        [HideInInspector]
        public float TileWidth;
        [HideInInspector]
        public Vector3 TransformMeasure;

        [HideInInspector]
        public GameObject PoolerParent;
        /// <summary>
        /// Must exist (even empty) before SetupParallaxElements adds to it.
        /// </summary>
        public List<GameObject> BackgroundElementPool;
    }
}
