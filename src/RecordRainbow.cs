/*
 * Shows a rainbow marker. ActivateRainbow places it once at a given position until ResetRainbow
 * clears the hasRecord latch. AnimateRainbow plays it on the player's current cloud and starts a
 * two-second countdown, after which Update calls abyss.CallDeath. Positions are shifted by offset,
 * and ResetRainbow detaches the marker and moves it to the origin.
 */
using UnityEngine;

public class RecordRainbow : MonoBehaviour
{
    private Animator _anim;
    public Vector3 offset;
    public Abyss abyss;

    private float _elapsedDeathDuration;
    private float _deathdur;
    public bool startDeath;
    private bool hasRecord;
    private CloudPlacer _cloud;

    public AudioSource AudioSfx;

    void Awake()
    {

        _anim = GetComponent<Animator>();
        hasRecord = false;
    }
    // Use this for initialization
    void Start()
    {
        _deathdur = 2f;
    }

    // Update is called once per frame
    void Update()
    {
        if (startDeath)
        {
            this.gameObject.SetActive(true);
            _elapsedDeathDuration += Time.deltaTime;
            // startDeath is cleared after firing so the death call happens once per
            // AnimateRainbow.
            if (_elapsedDeathDuration >= _deathdur)
            {
                _cloud = null;
                _elapsedDeathDuration = 0;
                abyss.CallDeath();
                startDeath = false;
            }
        }

    }
    public void ActivateRainbow(Vector3 position)
    {
        // Needs Awake to have cached the Animator; once placed, later calls do nothing until
        // ResetRainbow.
        if (_anim != null && !hasRecord)
        {
            hasRecord = true;
            _anim.SetTrigger("InstaSpawn");
            transform.position = position + offset;
            gameObject.SetActive(true);
        }
    }
    public void AnimateRainbow()
    {
        // Resets first so that the latch and parent left from an earlier record are cleared before
        // the spawn animation plays.
        ResetRainbow();
        _cloud = GameManager.Instance.Player.GetCurrentCloudPlacer();
        transform.position = _cloud.transform.position + offset;
        _anim.SetTrigger("AnimSpawn");
        AudioSfx.Play();
        startDeath = true;
    }
    public void ResetRainbow()
    {
        hasRecord = false;
        _anim.SetTrigger("Reset");
        transform.parent = null;
        transform.position = Vector3.zero;
    }
}
