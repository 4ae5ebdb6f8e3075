/*
 * Drives a single cloud the player lands on. Landing tells the CloudPlacer three parents up to
 * reset movement, position the next piece and activate the next cloud. The cloud then sinks by
 * sliding its BoxCollider2D offset down by disappearDistance at the DifficultyManager's sink
 * speed. Partway through the sink it raises OnPlayerStruggle once, and when the sink completes the
 * collider is disabled. Checkpoint clouds also pay out coins once and drive a light through the
 * animator. ResetCloud restores the collider and sink state for reuse.
 */
using UnityEngine;
using TMPro;
public class Cloud : MonoBehaviour
{

    private Animator _anim;
    private CloudPlacer _cloudPlacer;
    private Vector2 _origin;
    private Vector2 _destination;

    private bool hasPlayer;
    private bool _trigged;
    private float sinkProgress;
    private bool isStruggling;
    private float _speed;
    public bool isCheckpointCloud;
    public bool checkpointClaimed;
    public TextMeshPro CheckpointText;
    public TextMeshPro CheckpointAmountText;
    private AudioSource _checkpointAudio;
    private ParticleSystem _checkpointParticles;

    public float disappearDistance;
    [Range(0, 1)]
    public float StuggleTime;
    private float _elapsedTime;

    public delegate void PlayerStruggle();
    public static event PlayerStruggle OnPlayerStruggle;
    public CloudPlacer cloudPlacer
    {
        get { return _cloudPlacer; }
        private set { _cloudPlacer = value; }
    }
    #region Initialization 


    private void Awake()
    {
        // gets component 
        _cloudPlacer = transform.parent.parent.parent.GetComponent<CloudPlacer>();
        // assigns the origin of the position of trasitionheight;
        _origin = GetComponent<BoxCollider2D>().offset;
        // The sink target is the collider offset lowered by disappearDistance; for example, offset
        // (0, 0.5) with disappearDistance 2 gives (0, -1.5).
        _destination = new Vector2(GetComponent<BoxCollider2D>().offset.x, GetComponent<BoxCollider2D>().offset.y - disappearDistance);
       if(isCheckpointCloud)
        {
            _checkpointParticles = GetComponentInChildren<ParticleSystem>(true);
        }

        _anim = GetComponent<Animator>();
        _checkpointAudio = GetComponentInChildren<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    #endregion

    #region CloudMovement 


    void Update()
    {
        if (hasPlayer && GameManager.Instance.isPlaying)
        {
            // lerp the position to destination position
            sinkProgress += _speed * Time.deltaTime;


            if (sinkProgress < 1)
            {
                // _speed is refreshed here after the increment above, so the first frame with the
                // player adds nothing and each later frame uses the previous frame's sink speed.
                _speed = GameManager.Instance.DifficultyManager.CurrentSinkSpeed;

                Vector2 lerp = Vector2.Lerp(_origin, _destination, sinkProgress);
                // set the offset
                GetComponent<BoxCollider2D>().offset = lerp;

                // With StuggleTime 0.7 the event fires once progress passes 70% of the sink;
                // isStruggling limits it to one call until ResetCloud.
                if (sinkProgress > StuggleTime && !isStruggling)
                {
                    OnPlayerStruggle();
                    isStruggling = true;
                }
            }
            //timer done, disable the collider
            else
            {
                // Disabling the collider drops the player through; progress restarts at zero, but
                // the collider stays off until ResetCloud.
                sinkProgress = 0;
                GetComponent<BoxCollider2D>().enabled = false;
           
            }
        }

        if (isCheckpointCloud)
        {
            ToggleCheckPointLight(checkpointClaimed);

        }

    }
    #endregion

    #region reset 


    public void ResetCloud()
    {
        // remove timer 
        sinkProgress = 0;
        // remove stugglecondition
        isStruggling = false;

        _trigged = false;
        //reset position
        GetComponent<BoxCollider2D>().offset = _origin;
        GetComponent<BoxCollider2D>().enabled = true;

        // doesn't play if clouds are off 

        if (_anim != null && gameObject.activeInHierarchy)
        {
            _anim.SetBool("Spawn", true);
        }



    }

    #endregion

    #region Trigger 
    public void CloudPoof()
    {
        if (_anim != null)
        {
            _anim.SetBool("Spawn", false);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.collider.GetComponent<Player>() != null)
        {
            hasPlayer = false;

        }
    }
    public void ToggleCheckPointLight(bool toggle)
    {
        if (_anim.GetBool("CheckpointClaimed") != toggle)
        {
            _anim.SetBool("CheckpointClaimed", toggle);
        }
    }

    private void _claimCheckpointReward()
    {
        GameManager.Instance.CurrencyManager.ChangeCoins(_cloudPlacer.currentNumber);
        // This runs before OnCollisionEnter2D sets checkpointClaimed, so on a first claim the text
        // is switched on.
        CheckpointText.gameObject.SetActive(!checkpointClaimed);
        CheckpointAmountText.text = "+" + _cloudPlacer.currentNumber;

        _checkpointAudio.Play();
    
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.GetComponent<Player>() != null)
        {


            _cloudPlacer.resetMovement();
            _cloudPlacer.setNextPiecePosition();

            _cloudPlacer.myNextcloud.cloud.gameObject.SetActive(true);
            _anim.SetTrigger("Land");
            hasPlayer = true;

            // ResetCloud clears _trigged but not checkpointClaimed, so the checkpoint light stays
            // on after a reset.
            if (!_trigged && isCheckpointCloud)
            {
                _claimCheckpointReward();
                
                _trigged = true;
                Debug.Log("CHECKPOINT");
                checkpointClaimed = true;

                _checkpointParticles.Play(true);
            }


        }
    }
    #endregion
}
