/*
 * Scrolls a foreground strip left at speed units per second while locking its height to the
 * camera. On Player.OnResetPlayer it goes back to the offset it had from InitialCloud at Start,
 * and its ForegroundPiece children are reset. endForeground marks the piece that ForegroundPiece
 * treats as the leading one; clearing it lets the next touched piece claim that role.
 */
using System.Collections.Generic;
using UnityEngine;

public class Foreground : MonoBehaviour
{
    public List<Transform> foregroundElements;
    public Transform endForeground;
    public CloudPlacer InitialCloud;
    public Camera cam;
    public float speed;

    Vector3 _positionOffset;
    // Use this for initialization
    void Start()
    {
        Player.OnResetPlayer += ResetForeground;
        // Stored once, so later resets place the strip relative to wherever InitialCloud is at
        // that time.
        _positionOffset = InitialCloud.transform.position - transform.position;
    }
    private void ResetForeground()
    {
        transform.position = InitialCloud.transform.position + _positionOffset;
        for (int i = 0; i < foregroundElements.Count; i++)
        {
            foregroundElements[i].GetComponent<ForegroundPiece>().ResetPiece();
        }
        endForeground = null;
    }
    // Update is called once per frame
    void LateUpdate()
    {
        transform.Translate(Vector3.left * speed * Time.deltaTime);
        transform.position = new Vector3(transform.position.x, cam.transform.position.y, transform.position.z);
    }
}
