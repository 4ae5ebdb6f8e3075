/*
 * Acts as a kill zone beneath the player. Each frame it tracks the follow target's x, and when
 * Player.landing reports a grounded landing it also moves to heightOffset relative to the target.
 * When a Player enters it during play, it plays the fall effects, snaps back to its Awake position
 * and raises the static death event. If a new score record was set, the record rainbow animates
 * instead of the death event. The _isDead flag blocks repeat triggers until Player.OnResetPlayer
 * clears it.
 */
using UnityEngine;

public class Abyss : MonoBehaviour
{

    public Transform followTarget;
    public float heightOffset;

    public ParticleSystem fallPoof;


    private AudioSource _poof;
    private Vector3 _originalPosition;
    /// <summary>
    /// Set on the first valid fall and cleared only by onReset, so one fall produces exactly one
    /// death or rainbow.
    /// </summary>
    private bool _isDead;

    public delegate void Death();
    public static event Death death;

    private void Awake()
    {
        _originalPosition = transform.position;
    }
    void Start()
    {
        _poof = GetComponent<AudioSource>();
        Player.landing += _adjustAbyssHeight;
        Player.OnResetPlayer += onReset;
    }

    void Update()
    {
        Vector3 destination = new Vector3(followTarget.position.x, transform.position.y, transform.position.z);
        transform.position = destination;
    }


    private void _adjustAbyssHeight(bool isGrounded)
    {
        if (isGrounded)
        {
            Vector3 destination = new Vector3(followTarget.position.x, followTarget.position.y + heightOffset, transform.position.z);
            transform.position = destination;
        }
    }

    void onReset()
    {
        _isDead = false;
    }

    public void CallDeath()
    {
        death();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Player>() != null)
        {
            if (!_isDead && GameManager.Instance.isPlaying)
            {
                fallPoof.transform.position = collision.GetComponent<Player>().transform.position;
                fallPoof.Play();
                _poof.Play();
                transform.position = _originalPosition;
                _isDead = true;

                if (GameManager.Instance.ScoreManager.isNewRecordSet)
                {
                    GameManager.Instance.ScoreManager.recordRainbow.AnimateRainbow();
                }
                else
                {
                    CallDeath();
                }
            }
        }
    
    }
}
