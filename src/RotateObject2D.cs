/*
 * Spins the object each LateUpdate while RotationEnabled is set, at Speed degrees per second about
 * each axis with a non-zero factor. The axis factors are ints, so only -1, 0 and 1 are possible:
 * -1 reverses the spin and 0 keeps that axis still.
 */
using UnityEngine;

public class RotateObject2D : MonoBehaviour
{

    [Range(0.0f, 45.0f)]
    public float Speed;
    public bool RotationEnabled;

    [Range(-1.0f, 1.0f)]
    public int xAxis;

    [Range(-1.0f, 1.0f)]
    public int yAxis;

    [Range(-1.0f, 1.0f)]
    public int zAxis;

    Vector3 _EnabledAxis;
    Vector3 _RotationAngle;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {


    }

    void LateUpdate()
    {
        RotationHandler();
    }

    public void RotationHandler()
    {
        if (RotationEnabled)
        {
            Rotate();
        }
    }

    public void Rotate()
    {
        // Frame-rate independent: at Speed 30 and 0.02 seconds per frame, each enabled axis turns
        // 0.6 degrees.
        _RotationAngle = new Vector3(Speed * Time.deltaTime, Speed * Time.deltaTime, Speed * Time.deltaTime);
        transform.Rotate(new Vector3(_RotationAngle.x * xAxis, _RotationAngle.y * yAxis, _RotationAngle.z * zAxis));
    }
}
