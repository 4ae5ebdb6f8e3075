/*
 * Mirrors the save game to a cloud key-value store through the native plugin's CloudServices. Skin
 * unlocks are held as save codes in the cloud and as display names locally, and ConvertUnlockList
 * translates between them using the skins active at Awake. InitCloudServices must run to
 * initialise and sync. After that, plugin events report sync results and external changes, and the
 * save manager reloads its save on server, initial-sync or account changes. The conflict helpers
 * keep the larger number, the true flag or the longer list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class CloudSaveManager : MonoBehaviour
{
    /// <summary>
    /// Only skins active in the hierarchy when Awake ran end up here, so ConvertUnlockList can
    /// translate only those.
    /// </summary>
    List<Skin> _avaliableSkins;
    Skin[] _skinArray;
    List<string> _convertedSaveList;
    List<string> _convertedLoadList;

    /// <summary>
    /// Each SaveGame field is stored under its own key. _cloudCurrentEquipable is used only by
    /// RemoveCloudKeys.
    /// </summary>
    const string _cloudCoins = "TAP_coins";
    const string _cloudCurrentEquipable= "TAP_CurrentEquipable";
    const string _cloudCurrentSkin = "TAP_CurrentSkin";
    const string _cloudIsAdFree = "TAP_isAdFree";
    const string _cloudRecordScore = "TAP_recordScore";
    const string _cloudUnlockedList = "TAP_unlockedSkinsList";

    void Awake()
    {
        _avaliableSkins = new List<Skin>();
        // Skins must already be active before this Awake runs, or they are left out of
        // translation.
        _skinArray = FindObjectsOfType<Skin>();
        foreach(Skin skin in _skinArray){
            if(skin.gameObject.activeInHierarchy){
                _avaliableSkins.Add(skin);
            }
        }
    }
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means plugin callbacks reach this manager
    /// only while it is enabled.
    /// </summary>
    void OnEnable()
    {
        // Register for events
        CloudServices.KeyValueStoreDidSynchroniseEvent += onSyncronizeEvent;
        CloudServices.KeyValueStoreDidChangeExternallyEvent += onSyncConflict;
        CloudServices.KeyValueStoreDidInitialiseEvent += onInitilizeEvent;
    }
    void OnDisable()
    {
        // Deregister from events
        CloudServices.KeyValueStoreDidSynchroniseEvent -= onSyncronizeEvent;
        CloudServices.KeyValueStoreDidChangeExternallyEvent -= onSyncConflict;
        CloudServices.KeyValueStoreDidInitialiseEvent -= onInitilizeEvent;
    }

    /// <summary>
    /// Initialisation and sync results arrive later through onInitilizeEvent and onSyncronizeEvent,
    /// not as return values.
    /// </summary>
    public void InitCloudServices() {
        NPBinding.CloudServices.Initialise();
        NPBinding.CloudServices.Synchronise();
    }

    #region EVENT functions
    private void onSyncronizeEvent(bool _success)
    {
        if(_success){
            Debug.Log("successfully syncronized cloud key and values");
        }else{
            Debug.Log("failed to syncronize cloud key and values");
        }
    }
    private void onInitilizeEvent(bool _success){
        if(_success){
            Debug.Log("cloud services initilized");
        }else{
            Debug.Log("initilize failed");
            // Only a failed initialisation is shown to the player; sync results are only logged.
            ModalWindow.Instance.Message("Cloud saving not avaliable");
        }
    }
    #endregion

    #region Cloud Read write functions
    public SaveManager.SaveGame _LoadCloudData(){
        SaveManager.SaveGame tempLoad = new SaveManager.SaveGame();

        // Numbers are stored as doubles, so they are cast back to int and any fraction is dropped.
        tempLoad.Coins = (int)NPBinding.CloudServices.GetDouble(_cloudCoins);
        tempLoad.currentSkin  = NPBinding.CloudServices.GetString(_cloudCurrentSkin);
        tempLoad.isAdFree = NPBinding.CloudServices.GetBool(_cloudIsAdFree);
        tempLoad.RecordScore =(int)NPBinding.CloudServices.GetDouble(_cloudRecordScore);
        // The cloud list holds save codes. loadIList copies them into a List<string>, and
        // ConvertUnlockList turns them into display names.
        if (NPBinding.CloudServices.GetList(_cloudUnlockedList) !=null && NPBinding.CloudServices.GetList(_cloudUnlockedList).Count > 0)
        {
            _convertedLoadList = loadIList(NPBinding.CloudServices.GetList(_cloudUnlockedList));
            
            tempLoad.UnlockedList = ConvertUnlockList(_convertedLoadList,false);
        }
        // A missing or empty unlock list makes the whole load return null. Callers then see no
        // cloud save, even if coins or the record are present.
        if(tempLoad.UnlockedList!=null){
            if(tempLoad.UnlockedList.Count<1){
                return null;
            }
            return tempLoad;
        }else{
            return null;
        }

    }

    public void _SaveCloudData(SaveManager.SaveGame _saveGame){
        // Display names become save codes before writing, so every name must match an available
        // skin.
        _convertedSaveList = ConvertUnlockList(_saveGame.UnlockedList,true);

        NPBinding.CloudServices.SetDouble(_cloudCoins,_saveGame.Coins);
        NPBinding.CloudServices.SetString(_cloudCurrentSkin,_saveGame.currentSkin);
        NPBinding.CloudServices.SetBool(_cloudIsAdFree, _saveGame.isAdFree);
        NPBinding.CloudServices.SetDouble(_cloudRecordScore, _saveGame.RecordScore);
        NPBinding.CloudServices.SetList(_cloudUnlockedList, _convertedSaveList);
    }

    /// <summary>
    /// Results of this sync are reported through onSyncronizeEvent.
    /// </summary>
    public void Synchronise() {
        NPBinding.CloudServices.Synchronise();
    }
    #endregion

    #region check/resolve conflict
    private void onSyncConflict(eCloudDataStoreValueChangeReason reason, string[] changedCloudKeys)
    {
        Debug.Log("sync conflict, reason = "+reason);
        // Server, initial-sync and account changes all reload the local save. A quota violation is
        // only logged, and changedCloudKeys is not used here.
        switch(reason)
        {
            case eCloudDataStoreValueChangeReason.CHANGED_FROM_SERVER:
            GameManager.Instance.SaveManager.ReloadSaveFile();
            Debug.Log("changed keys conflict");
            break;

            case eCloudDataStoreValueChangeReason.INITIAL_SYNCH:
            GameManager.Instance.SaveManager.ReloadSaveFile();
            ModalWindow.Instance.Message("Save loaded from cloud");
            Debug.Log("intial_sync conflict");
            break;

            case eCloudDataStoreValueChangeReason.QUOTA_VIOLATION:
            Debug.Log("Cloud sync failed due to Quota Violation");
            break;

            case eCloudDataStoreValueChangeReason.ACCOUNT_CHANGE:
            GameManager.Instance.SaveManager.ReloadSaveFile();
            ModalWindow.Instance.Message("You have logged into a new cloud account");
            Debug.Log("New cloud account detected");
            break;
        }
    }

    /// <summary>
    /// Resolves each changed key in turn. Number keys keep the larger value and the ad-free flag
    /// keeps true if either side has it. The current skin is reset to the first local unlocked
    /// skin, and the unlock list takes whichever side is longer.
    /// </summary>
    void _ResolveServerConflict(string[] changedCloudKeys)
    {
        foreach (string changedKey in changedCloudKeys)
        {
            switch (changedKey)
            {
                // coins : resolving double key conflict
                case _cloudCoins:
                {
                    _ResolveDoubleKey(_cloudCoins, GameManager.Instance.SaveManager.currentSave.Coins);
                    break;
                }

                // CurrentSkin : resolving string conflicts
                case _cloudCurrentSkin:
                {
                    // The first unlocked name is written to both the cloud and the local save, so
                    // the local unlock list must not be empty.
                    NPBinding.CloudServices.SetString(_cloudCurrentSkin, GameManager.Instance.SaveManager.currentSave.UnlockedList[0]);
                    GameManager.Instance.SaveManager.currentSave.currentSkin = GameManager.Instance.SaveManager.currentSave.UnlockedList[0];

                    Debug.Log("key = TAP_CurrentSkin : resolving string conflict : new value is = " + GameManager.Instance.SaveManager.currentSave.UnlockedList[0]);

                    break;
                }

                // isAdFree : resolving bool key conflicts
                case _cloudIsAdFree:
                {
                    _ResolveBoolKey(_cloudIsAdFree, GameManager.Instance.SaveManager.currentSave.isAdFree);
                    break;
                }

                // RecordScore : resolving double key conflicts
                case _cloudRecordScore:
                {
                    _ResolveDoubleKey(_cloudRecordScore, GameManager.Instance.SaveManager.currentSave.RecordScore);
                    break;
                }

                case _cloudUnlockedList:
                {
                    if (_CloudListIsLarger(_cloudUnlockedList, GameManager.Instance.SaveManager.currentSave.UnlockedList))
                    {
                        GameManager.Instance.SaveManager.currentSave.UnlockedList = NPBinding.CloudServices.GetList(_cloudUnlockedList) as List<string>;
                    }
                    else
                    {
                        // The cloud wins only when its list is strictly longer. With equal counts
                        // the local list is kept and written to the cloud.
                        NPBinding.CloudServices.SetList(_cloudUnlockedList, GameManager.Instance.SaveManager.currentSave.UnlockedList);
                    }

                    break;
                }
            }
        }
    }

    void _ResolveDoubleKey(string _Key, double _LocalValue)
    {
        double _ServerValue = NPBinding.CloudServices.GetDouble(_Key);
        // Both values are truncated to int before comparing. Example: local 120 and cloud 95.0
        // leave 120 in the cloud.
        int highValue = Mathf.Max((int)_LocalValue, (int)_ServerValue);
        NPBinding.CloudServices.SetDouble(_Key, highValue);
        _LocalValue = highValue;
        Debug.Log("key = " + _Key + " : resolving double key conflict. new value is set to " + highValue + ": cloud value = " + _ServerValue + ": local value = " + _LocalValue);
    }

    void _ResolveBoolKey(string _Key, bool _LocalValue)
    {
        bool _ServerValue = NPBinding.CloudServices.GetBool(_Key);
        // The flags are merged with OR, so once either side is ad-free the cloud is set true.
        if (_LocalValue || _ServerValue)
        {
            NPBinding.CloudServices.SetBool(_Key, true);
            _LocalValue = true;
        }
        else
        {
            NPBinding.CloudServices.SetBool(_Key, false);
            _LocalValue = false;
        }

        Debug.Log("key = " + _Key + " : resolving bool key conflict. Local value = " + _LocalValue + " : cloud value = " + _ServerValue);
    }

    bool _CloudListIsLarger(string _Key, List<string> _LocalValue)
    {
        IList _ServerValue = NPBinding.CloudServices.GetList(_Key);

        // Only the counts are compared, not the contents, so different lists of the same length
        // count as equal.
        if (_ServerValue.Count > _LocalValue.Count)
        {
            //there are more items on the cloud, download these
            return true;
        }
        return false;
    }

  #endregion
  #region helper funcs
    List<string> loadIList(IList list)
  {
      List<string> tempList = new List<string>();
      // Each element is cast to string during iteration, so a non-string element throws
      // InvalidCastException.
      foreach (string value in list)
      {
          tempList.Add(value);
      }
      return tempList;
  }
  #endregion

    #region Debug   Functions
    /// <summary>
    /// Deletes every key this class uses, including the equipable key, then syncs the deletion.
    /// </summary>
    public void RemoveCloudKeys () {
    NPBinding.CloudServices.RemoveKey(_cloudCoins);
    NPBinding.CloudServices.RemoveKey(_cloudCurrentEquipable);
    NPBinding.CloudServices.RemoveKey(_cloudCurrentSkin);
    NPBinding.CloudServices.RemoveKey(_cloudIsAdFree);
    NPBinding.CloudServices.RemoveKey(_cloudRecordScore);
    NPBinding.CloudServices.RemoveKey(_cloudUnlockedList);

    NPBinding.CloudServices.Synchronise();

    Debug.Log("deleted keys off of cloud");
  }
  #endregion

  /// <summary>
  /// With toCloud true, display names become save codes; with false, save codes become display
  /// names. The output keeps the input's order and length. Every entry must match a skin in
  /// _avaliableSkins.
  /// </summary>
  public List<string> ConvertUnlockList(List<string> inputlist,bool toCloud){
      List<string> tempFilteredList = new List<string>();

      if(toCloud){
          foreach (string displayname in inputlist)
          {
                tempFilteredList.Add(_avaliableSkins.Find(x=>x.displayName == displayname).savecode);
          }
      }else{
          foreach (string savecode in inputlist)
          {
                tempFilteredList.Add(_avaliableSkins.Find(x=>x.savecode == savecode).displayName);
          }
      }
      return tempFilteredList;

  }


}
