/*
 * A single reusable star collectible. It hides at start, appears two clouds ahead of the player
 * when a spawn roll succeeds, and pays its value in coins when the player touches it. Its value
 * starts at StartingStarValue, rises with OnStarValueIncrease and returns to the start on game
 * reset. Once the explode animation reaches its finished state, Update parks and hides the star so
 * it can spawn again.
 */
using UnityEngine;
using TMPro;

public class Star : MonoBehaviour
{
    public Vector3 Offset;
    public int StartingStarValue;
    public AudioSource starCollectAudio;

    public TextMeshPro TextStarValue;
    bool hasReset;
    Animator _anim;

    private int _currentvalue;
    bool _hasSpawned;
    // Start is called before the first frame update
    void Start()
    {
        _currentvalue = StartingStarValue;
        TextStarValue.text = _currentvalue.ToString();
        _anim = GetComponent<Animator>();
        // Static events still call an inactive star's handlers, so the subscriptions made before
        // hiding stay live; OnDestroy removes them.
        GameManager.OnGameReset += ResetStarValue;
        DifficultyManager.OnSpawnStar += SpawnStar;
        DifficultyManager.OnStarValueIncrease += IncreaseValue;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        GameManager.OnGameReset -= ResetStarValue;
        DifficultyManager.OnSpawnStar -= SpawnStar;
        DifficultyManager.OnStarValueIncrease -= IncreaseValue;
    }

    // Update is called once per frame
    void Update()
    {
        // hasReset keeps ResetStar from running every frame while the finished state lasts.
        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("Explode_Finished")&& !hasReset)
        {
            ResetStar();
        }
    }

    void IncreaseValue(int amount)
    {
        _currentvalue += amount;
        TextStarValue.text = _currentvalue.ToString();
    }
    void ResetStarValue()
    {
        _currentvalue = StartingStarValue;
        TextStarValue.text = _currentvalue.ToString();
        ResetStar();
        Debug.Log("star reset");
    }

    void SpawnStar(float spawnRate)
    {
        float randomRate = Random.value;
        // Example: spawnRate 0.3 spawns when Random.value is at most 0.3. _hasSpawned blocks a
        // second spawn while a star is out.
        if (randomRate <= spawnRate && !_hasSpawned)
        {
            _hasSpawned = true;
            CloudPlacer currentCloud = GameManager.Instance.Player.GetCurrentCloudPlacer();
            // Two links past the player's current placer. Parenting to that cloud's parent makes
            // the star move with the clouds.
            Cloud choosenCloud = currentCloud.myNextcloud.myNextcloud.cloud;
            transform.position = choosenCloud.transform.position + Offset;
            transform.parent = choosenCloud.transform.parent;
            gameObject.SetActive(true);
            GetComponent<Collider2D>().enabled = true;
            _anim.SetTrigger("Reset");
            hasReset = false;
        }
    }

    public void ResetStar()
    {
        transform.parent = null;
        // The star is parked at a fixed position while hidden.
        transform.position = new Vector3(-4, -2, 0);
        hasReset = true;
        gameObject.SetActive(false);
        _hasSpawned = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Player>()!=null)
        {
            // Disabling the collider makes one star pay only once. Hiding waits for the explode
            // animation, handled in Update.
            TextStarValue.text = _currentvalue.ToString();
            GameManager.Instance.CurrencyManager.ChangeCoins(_currentvalue);
            starCollectAudio.Play();
            _anim.SetTrigger("Explode");
            GetComponent<Collider2D>().enabled = false;
        }

    }
}
