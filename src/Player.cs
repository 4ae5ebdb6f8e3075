/*
 * Drives the player character. It tracks the cloud it stands on, reads InputHandler's jump flag to
 * push off with jumpForce, adds a point on each new landing, and plays land, jump and struggle
 * sounds. Grounding is set by collisions with Cloud objects and cleared when a box cast finds no
 * cloud below, and a 0.7 second lockout after each jump keeps it from regrounding at once.
 * PlayerReset, PlayerStartFromCloud and PlayerContinue reset physics and animation, rebuild the
 * map through CloudGenerator and raise OnResetPlayer for listeners such as Foreground.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Raised with true on landing and false on leaving a cloud. It is invoked without a null
    /// check, so at least one subscriber must be attached before it fires.
    /// </summary>
    public delegate void CloudLanding(bool isGrounded);
    public static event CloudLanding landing;

    private Animator _anim;
    private Rigidbody2D _rigidBody;
    public Vector2 jumpForce;
    public AudioSource struggle;
    public AudioSource cloudJump;
    public AudioSource cloudLand;

    private Vector3 _originPos;
    private Cloud _currentCloud;
    /// <summary>
    /// Set on every landing and not cleared by jumps or resets, so GetCurrentCloudPlacer still has
    /// a cloud while the player is airborne.
    /// </summary>
    private Cloud _starCloud;
    private Cloud _previousCloud;
    public bool _isDead;
    private bool _isGrounded;
    private bool _isStruggling;
    private float _elapsedStruggleTime;
    private float _struggleDur;

    private bool _disableJump;
    private float _disableJumpDuration;
    private float _disableJumpElapsed;
    public Sprite[] currentSprites;
    public delegate void ResetPlayer();
    public static event ResetPlayer OnResetPlayer;
    // Use this for initialization
    void Awake()
    {
        // Seconds during which Update skips grounding and input, and _handleCloudCollision ignores
        // clouds, after a jump.
        _disableJumpDuration = .7f;
    }
    void Start()
    {
        _originPos = transform.position;
        _anim = GetComponent<Animator>();
        _rigidBody = GetComponent<Rigidbody2D>();
        Abyss.death += _playerdeath;
        Cloud.OnPlayerStruggle += _StartStruggle;
        // Seconds between repeats of the struggle sound.
        _struggleDur = .3f;
    }

    public void EquipSkin(string spriteSheetName)
    {
        // Loads every sprite of the sheet under Resources/Sprites; LateUpdate then swaps sprites
        // by matching names.
        currentSprites = Resources.LoadAll<Sprite>("Sprites/" + spriteSheetName);
    }
    // Update is called once per frame
    void Update()
    {
        if (!_disableJump)
        {

            if (_isGrounded)
            {
                // _CheckDistance returns exactly 10 when the cast hits no solid cloud, so this
                // means nothing is below.
                if (_CheckDistance(-Vector3.up) == 10)
                {
                    _isGrounded = false;
                    landing(_isGrounded);
                }
            }
            if (!_isDead && GameManager.Instance.isPlaying)
            {
                if (_isGrounded)
                {
                    _handleJump();
                    _anim.SetBool("isInAir", !_isGrounded);
                }
                if (_isStruggling && _isGrounded)
                {
                    _elapsedStruggleTime += Time.deltaTime;
                    // With the 0.3 second interval, the struggle sound repeats about three times a
                    // second while the player stays grounded and struggling.
                    if (_elapsedStruggleTime >= _struggleDur)
                    {
                        struggle.Play();
                        _elapsedStruggleTime = 0;
                    }
                }
            }
            else
            {
                _isStruggling = false;
            }
        }
        else
        {
            // During the lockout only the timer runs; after 0.7 seconds of frame time the lock
            // clears and the timer starts again from 0.
            _disableJumpElapsed += Time.deltaTime;

            if (_disableJumpElapsed >= _disableJumpDuration)
            {
                _disableJumpElapsed = 0;
                _disableJump = false;
            }
        }
    }

    void LateUpdate()
    {
        // Runs after the Animator has set this frame's sprite and replaces it with the same-named
        // sprite from the equipped sheet. A name missing from the sheet leaves the animated sprite
        // as it is. currentSprites must be set, since Array.Find throws on a null array.
        var SRs = GetComponents<SpriteRenderer>();

        foreach (var sr in SRs)
        {
            var spriteName = sr.sprite.name;
            var newSprite = Array.Find(currentSprites, x => x.name == spriteName);
            if (newSprite != null)
                sr.sprite = newSprite;
        }
    }

    /// <summary>
    /// Full restart from the start position: score, record rainbow and difficulty level 1 are reset
    /// before the map is rebuilt and OnResetPlayer is raised.
    /// </summary>
    public void PlayerReset()
    {
        transform.position = _originPos;

        _rigidBody.velocity = Vector3.zero;
        _rigidBody.angularVelocity = 0;
        _isGrounded = false;
        GameManager.Instance.gameReset();
        GameManager.Instance.ScoreManager.ResetScore();
        GameManager.Instance.ScoreManager.recordRainbow.ResetRainbow();
        GameManager.Instance.DifficultyManager.SetDifficulty(1);

        CloudGenerator.Instance.ResetMap();
        OnResetPlayer();
        _anim.SetBool("isInAir", false);
        _anim.SetTrigger("Reset");
        _currentCloud = null;
    }
    /// <summary>
    /// Restart from a given cloud: for CloudNumber 20 the score is set to 20, difficulty is set
    /// from 20, and ResetMap receives 21.
    /// </summary>
    public void PlayerStartFromCloud(int CloudNumber)
    {
        transform.position = _originPos;

        _rigidBody.velocity = Vector3.zero;
        _rigidBody.angularVelocity = 0;
        _isGrounded = false;

        _anim.SetBool("isInAir", false);
        _anim.SetTrigger("Reset");
        GameManager.Instance.gameReset();
        GameManager.Instance.ScoreManager.ResetScore();
        GameManager.Instance.ScoreManager.recordRainbow.ResetRainbow();
        GameManager.Instance.ScoreManager.SetScore(CloudNumber);
        GameManager.Instance.DifficultyManager.SetDifficulty(CloudNumber);

        CloudGenerator.Instance.ResetMap(CloudNumber + 1);
        OnResetPlayer();
        _currentCloud = null;
    }
    public void PlayerContinue()
    {
        // Resumes one unit above the current cloud placer without touching score or difficulty; it
        // needs _starCloud or _currentCloud to be set.
        transform.position = GetCurrentCloudPlacer().transform.position + Vector3.up;

        _rigidBody.velocity = Vector3.zero;
        _rigidBody.angularVelocity = 0;
        _isGrounded = false;

        CloudGenerator.Instance.ContinueMap();
        OnResetPlayer();

        _anim.SetBool("isInAir", false);
        _anim.SetTrigger("Reset");
        _currentCloud = null;
    }
    private void _playerdeath()
    {
        GameManager.Instance.Gameover();
    }

    private void _StartStruggle()
    {
        _anim.SetTrigger("Struggle");
        _elapsedStruggleTime = 0;
        _isStruggling = true;
    }
    private bool _checkGrounded(float groundValue)
    {
        float value = _CheckDistance(-Vector3.up);
        if (value <= groundValue)
        {

        }
        return value <= groundValue;
    }
    private float _CheckDistance(Vector3 direction)
    {
        // Casts a box twice the collider's size along direction with no distance limit and keeps
        // the nearest hit on a non-trigger collider carrying a Cloud. It returns 10 when nothing
        // qualifies, so a cloud exactly 10 away reads the same as none.
        RaycastHit2D[] result = Physics2D.BoxCastAll(transform.position, GetComponent<BoxCollider2D>().size * 2, 0, direction);
        float hitDistance = 10;
        if (result.Length > 0)
        {
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i].collider.GetComponent<Cloud>() != null && !result[i].collider.isTrigger && hitDistance > result[i].distance)
                {
                    hitDistance = result[i].distance;
                }
            }
        }
        else
        {

        }
        return hitDistance;
    }
    private void _handleJump()
    {
        // A jump clears grounding, tells listeners, pushes with jumpForce, plays the poof on the
        // cloud being left and starts the lockout. _currentCloud ends as null, so the next cloud
        // landed on counts as a new landing.
        if (InputHandler.Instance._hasJump)
        {
            _isStruggling = false;
            _isGrounded = false;
            landing(_isGrounded);
            _rigidBody.AddForce(jumpForce);
            _currentCloud.CloudPoof();
            _currentCloud = _previousCloud;
            _currentCloud = null;
            _disableJump = true;
            cloudJump.Play();
        }
    }
    public CloudPlacer GetCurrentCloudPlacer()
    {
        if (_starCloud != null)
        {
            return _starCloud.cloudPlacer;
        }
        return _currentCloud.cloudPlacer;
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        _handleCloudCollision(collision);
    }
    void OnCollisionStay2D(Collision2D collision)
    {

    }
    void OnCollisionExit(Collision collision)
    {
        if (collision.collider.GetComponent<Cloud>() != null)
        {
            _isGrounded = false;
        }
    }
    private void _handleCloudCollision(Collision2D collision)
    {

        // Collisions during the jump lockout are ignored entirely.
        if (!_disableJump)
        {
            if (GameManager.Instance.isPlaying && collision.collider.GetComponent<Cloud>() != null)
            {
                if (_currentCloud != null)
                {
                    // Moving from one cloud onto another while still counted as standing adds no
                    // score and plays no sound.
                    if (_currentCloud.GetHashCode() != collision.collider.GetComponent<Cloud>().GetHashCode())
                    {
                        _currentCloud = collision.collider.GetComponent<Cloud>();
                        _starCloud = _currentCloud;
                        _isGrounded = true;
                    }
                    else
                    {

                    }
                }
                else
                {

                    // Score is added only when arriving airborne, so each jump followed by a
                    // landing adds one point.
                    if (!_isGrounded)
                    {
                        GameManager.Instance.ScoreManager.IncrementScore(1);
                    }
                    _currentCloud = collision.collider.GetComponent<Cloud>();
                    _starCloud = _currentCloud;
                    _isGrounded = true;
                    cloudLand.Play();
                    landing(_isGrounded);


                }
            }
        }
    }
}
