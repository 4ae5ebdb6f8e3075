/*
 * A debug panel that shows the cloud save and the local save side by side, along with counts of
 * save, load and sync events. Awake hooks the SaveManager load and save events and the
 * VoxelBusters key-value store sync event. Each load or save refreshes every label and also bumps
 * its own counter. Sync events only bump the sync counter. OnResetCalls and OnRefreshValues let UI
 * buttons zero the counters or force a refresh.
 */
using UnityEngine;
using TMPro;

public class DEBUG_SaveData : MonoBehaviour
{
    [Header("Cloud Data UI")]
    public TextMeshProUGUI CloudCoins;
    public TextMeshProUGUI CloudRecord;
    public TextMeshProUGUI CloudSkin;
    public TextMeshProUGUI CloudUnlockList;
    public TextMeshProUGUI CloudAdFree;

    [Header("Local Data UI")]
    public TextMeshProUGUI LocalCoins;
    public TextMeshProUGUI LocalRecord;
    public TextMeshProUGUI LocalSkin;
    public TextMeshProUGUI LocalUnlockList;
    public TextMeshProUGUI LocalAdFree;

    [Header("Calls UI")]
    public TextMeshProUGUI SaveCalls;
    public TextMeshProUGUI LoadCalls;
    public TextMeshProUGUI SyncCalls;

    [Header("System References")]
    public CloudSaveManager CloudManager;
    public SaveManager LocalManager;

    /// <summary>
    /// Event counts since Awake or the last OnResetCalls.
    /// </summary>
    int _SaveCalls;
    int _LoadCalls;
    int _SyncCalls;

    /// <summary>
    /// Shown in every cloud label when no cloud save is returned.
    /// </summary>
    string _nullString = "null";

    void Awake()
    {
        // The full refresh is subscribed before the counter handlers, so on each event it runs
        // first. The counter handler then increments and rewrites only its own label, which leaves
        // that label current.
        SaveManager.onFileLoad += UpdateUIValues;
        SaveManager.onFileSave += UpdateUIValues;
        
        SaveManager.onFileLoad += iterateLoadCall;
        SaveManager.onFileSave += iterateSaveCall;

        // The sync handler only updates the sync count; cloud values on screen stay as they were
        // until the next load, save or manual refresh.
        VoxelBusters.NativePlugins.CloudServices.KeyValueStoreDidSynchroniseEvent += iterateSyncCall;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Cloud values come from CloudManager._LoadCloudData(), and a null result puts "null" in all
    /// five cloud labels. Local values are read straight from LocalManager.currentSave, so that
    /// save must exist before any event fires. The unlock labels show UnlockedList.Count rather
    /// than its contents.
    /// </summary>
    void UpdateUIValues()
    {
        SaveManager.SaveGame cloudSave = null;
        if(CloudManager._LoadCloudData() != null)
        {
            cloudSave = CloudManager._LoadCloudData();
        }

        if(cloudSave != null)
        {
            CloudCoins.text = cloudSave.Coins.ToString();
            CloudRecord.text = cloudSave.RecordScore.ToString();
            CloudSkin.text = cloudSave.currentSkin.ToString();
            CloudUnlockList.text = cloudSave.UnlockedList.Count.ToString();
            CloudAdFree.text = cloudSave.isAdFree.ToString();
        }
        else
        {
            CloudCoins.text = _nullString;
            CloudRecord.text = _nullString;
            CloudSkin.text = _nullString;
            CloudUnlockList.text = _nullString;
            CloudAdFree.text = _nullString;
        }

        LocalCoins.text = LocalManager.currentSave.Coins.ToString();
        LocalRecord.text = LocalManager.currentSave.RecordScore.ToString();
        LocalSkin.text = LocalManager.currentSave.currentSkin.ToString();
        LocalUnlockList.text = LocalManager.currentSave.UnlockedList.Count.ToString();
        LocalAdFree.text = LocalManager.currentSave.isAdFree.ToString();

        SaveCalls.text = _SaveCalls.ToString();
        LoadCalls.text = _LoadCalls.ToString();
        SyncCalls.text = _SyncCalls.ToString();
    }

    void iterateSaveCall()
    {
        _SaveCalls++;
        SaveCalls.text = _SaveCalls.ToString();
    }

    void iterateLoadCall()
    {
        _LoadCalls++;
        LoadCalls.text = _LoadCalls.ToString();
    }

    /// <summary>
    /// The success flag is ignored, so failed and successful syncs both count.
    /// </summary>
    void iterateSyncCall(bool _success)
    {
        _SyncCalls++;
        SyncCalls.text = _SyncCalls.ToString();
    }

    /// <summary>
    /// Zeroes all three counters, then refreshes every label so each counter shows 0.
    /// </summary>
    public void OnResetCalls()
    {
        _SaveCalls = 0;
        _LoadCalls = 0;
        _SyncCalls = 0;

        UpdateUIValues();
    }

    public void OnRefreshValues()
    {
        UpdateUIValues();
    }

}
