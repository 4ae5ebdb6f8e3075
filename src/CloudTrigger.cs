/*
 * Starts the next batch of clouds when the player enters this trigger, continuing from
 * CloudGenerator's endcloud with its number and the configured batch size. It then switches itself
 * off so one placement fires once; on Start it also subscribes to Player.landing.
 */
using UnityEngine;

public class CloudTrigger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Player.landing += _genCloud;

    }

    // Update is called once per frame
    void Update()
    {

    }
    private void _genCloud(bool isGrounded)
    {
        if (isGrounded)
        {
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Player>() != null && gameObject.activeInHierarchy)
        {
            CloudGenerator.Instance.GenerateNextBatch(CloudGenerator.Instance.endcloud, CloudGenerator.Instance.endcloud.currentNumber, CloudGenerator.Instance.batchSize, false);
            this.gameObject.SetActive(false);
        }
    }
}
