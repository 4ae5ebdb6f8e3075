/*
 * Recycles foreground pieces. When the player touches the piece that the parent Foreground marks
 * as endForeground, a random piece at least 10 units away is moved 5 units to the right of it and
 * becomes the new end. ResetPiece puts a piece back to the local position saved at Start.
 */
using UnityEngine;

public class ForegroundPiece : MonoBehaviour
{
    private Foreground foreground;
    private Vector3 _originPositon;
    // Use this for initialization
    void Start()
    {
        foreground = transform.parent.GetComponent<Foreground>();
        _originPositon = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void ResetPiece()
    {
        transform.localPosition = _originPositon;
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        // The first piece to get any trigger contact after a reset claims the end slot.
        if(foreground.endForeground == null)
        {
            foreground.endForeground = this.transform;
        }
        // Hash codes of the same Transform match here, so this tests that this piece is the
        // current end.
        if (collision.GetComponent<Player>() != null && foreground.endForeground.GetHashCode() == transform.GetHashCode())
        {
            foreground.endForeground = _selectRandomItem().transform;
            foreground.endForeground.position = new Vector3(transform.position.x + 5, foreground.endForeground.position.y, foreground.endForeground.position.z);
        }
    }

    private ForegroundPiece _selectRandomItem()
    {
        int index = Random.Range(0, foreground.foregroundElements.Count);
        ForegroundPiece result = foreground.foregroundElements[index].GetComponent<ForegroundPiece>();
        // The distance is rounded before the test, so 9.6 counts as 10 and passes. Otherwise it
        // draws again recursively, and it keeps drawing until a piece that far away comes up.
        if (Mathf.Round(Vector3.Distance(transform.position, result.transform.position)) >= 10)
        {
            return result;
        }
        else
        {
            return _selectRandomItem();
        }
    }
}
