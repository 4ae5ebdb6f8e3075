/*
 * Moves the camera in two modes that share _startPos and _elapsedTime. Following is a timed lerp
 * toward the follow target plus offset, started by a grounded Player.landing or by ResetCamera.
 * Moving to a point is a curve-driven lerp toward a fixed position, started by the MoveTo methods.
 * Every mode change goes through _resetCamera, which records the current position as the lerp
 * start and zeroes the timer. While the game is playing, any point move is cancelled each frame
 * and the follow time returns to transTime.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public Transform followTarget;
    public float transTime;
    public float moveTransTime;
    public Vector3 offset;
    public AudioSource wind;

    private bool _isFollowing;
    private bool _isMovingToPoint;
    private float _currentTransTime;
    private float _elapsedTime;
    private Vector3 _moveToPosition;
    private Vector3 _startPos;

    private Vector3 _originPos;

    public AnimationCurve moveToPointCurve;

    void Start()
    {
        _originPos = transform.position;
        Player.landing += _followTarget;

        _resetCamera(true);
        _isMovingToPoint = false;
        _isFollowing = false;
        _currentTransTime = transTime;
    }
    void Update()
    {

        _follow();
        _move();
    }
    /// <summary>
    /// if player has pressed start then they are playing 
    /// </summary>
    private void _follow()
    {
        if (GameManager.Instance.isPlaying)
        {
            _isMovingToPoint = false;
            _currentTransTime = transTime;
        }
        if (_isFollowing)
        {
            // sotres destination once,

            Vector3 destination = new Vector3(followTarget.position.x + offset.x, followTarget.position.y + offset.y, transform.position.z);

            // Lerp is measured from _startPos rather than the current position, so the fraction is
            // elapsed time over transition time; with a 0.5 s transition, 0.25 s lands halfway.
            // Once the fraction reaches 1, Lerp clamps onto the destination, the distance drops to
            // zero and following stops.
            if (Vector3.Distance(destination, transform.position) > Mathf.Epsilon)
            {
                _elapsedTime += Time.deltaTime;
                transform.position = Vector3.Lerp(_startPos, destination, _elapsedTime / _currentTransTime);
            }
            else
            {
                _elapsedTime = 0;
                _isFollowing = false;
            }
        }
    }

    private void _move()
    {
        if (_isMovingToPoint)
        {
            if (Vector3.Distance(_moveToPosition, transform.position) > Mathf.Epsilon)
            {
                _elapsedTime += Time.deltaTime;
                // The curve only reshapes progress, so moveTransTime still sets the duration while
                // the curve sets the easing.
                transform.position = Vector3.Lerp(_startPos, _moveToPosition, moveToPointCurve.Evaluate(_elapsedTime / moveTransTime));
            }
            else
            {
                _isMovingToPoint = false;
                _elapsedTime = 0;
            }
        }
    }

    private void _followTarget(bool isGrounded)
    {
        // A landing is ignored while a point move is running, so it cannot restart the timer or
        // take over the move.
        if (!_isMovingToPoint)
        {
            _resetCamera(isGrounded);
        }
    }
    public void ResetCamera()
    {
        _resetCamera(true);
    }
    private void _resetCamera(bool canFollow)
    {
        _startPos = transform.position;
        _moveToPosition = Vector3.zero;
        _elapsedTime = 0;
        _isMovingToPoint = false;
        _isFollowing = canFollow;
        if (_isFollowing)
        {
            wind.Play();
        }
    }
    public void ResetCamera(float time = .35f)
    {
        // The custom duration lasts only until the next frame in which the game is playing, when
        // _follow restores transTime.
        _currentTransTime = time;
        _resetCamera(true);
    }
    public void MoveToPoint(Vector3 offset, bool goToOrigin)
    {
        _resetCamera(false);
        if (goToOrigin)
        {
            _moveToPosition = _originPos;
        }
        else
        {
            _moveToPosition = _startPos + offset;
        }
        _isMovingToPoint = true;
    }
    public void MoveToSkinOffset()
    {
        _resetCamera(false);
        _moveToPosition = _originPos + GameManager.Instance.Menu.skinsOffset;
        _isMovingToPoint = true;
    }

    public void MoveToOffsetFromOrigin(Vector3 Offest)
    {
        _resetCamera(false);
        _moveToPosition = _originPos + Offest;
        _isMovingToPoint = true;
    }

    public void InstantSetToPoint(Vector3 offset, bool goToOrigin)
    {
        _resetCamera(false);
        if (goToOrigin)
        {
            transform.position = _originPos;
        }
        else
        {
            transform.position = _startPos + offset;
        }
    }

}
