/*
 * Gives a parallax effect by moving this object each LateUpdate to a fraction of the main camera's
 * position, scaled per axis by XSpeedFactor and YSpeedFactor, while keeping its own z. When
 * HasOffset is set, the position it had at Start is added back. For example, a factor of 0.5 with
 * the camera at x 10 and a starting x of 2 puts it at x 7.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    [Tooltip("Percentage of Follow, Zero = static, One = No Parallax")]
    public float XSpeedFactor;

    [Range(0.0f, 1.0f)]
    [Tooltip("Percentage of Follow, Zero = static, One = No Parallax")]
    public float YSpeedFactor;
    public bool HasOffset;

    GameObject _FollowObject;

    Vector3 _Offset;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        SetFollowTarget(Camera.main.gameObject);
        // Captured at Start, before any LateUpdate has moved it.
        _Offset = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Runs after every Update, so it reads the camera position after any moves made in Update this
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        MovementHandler();
    }

    public void SetFollowTarget(GameObject Target)
    {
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
        Vector3 newPos = new Vector3(_FollowObject.transform.position.x * XSpeedFactor, _FollowObject.transform.position.y * YSpeedFactor, this.transform.position.z);
        if (HasOffset)
        {
            newPos += _Offset;
        }

        transform.position = newPos;

    }
}
