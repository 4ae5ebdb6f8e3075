/*
 * Owns the two binary save files in Application.persistentDataPath. The main SaveGame holds coins,
 * record score, unlocked skins, equipped skin and the ad-free flag; the AuxSaveGame holds
 * daily-reward state. Start loads both and then raises the static onFileLoad event, whose handlers
 * read currentSave and currentAuxSave, so they must subscribe before Start runs. The update
 * methods write coin, record and skin changes to disk straight away. When cloud sync is on, the
 * main save is also loaded from and written to CloudManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.Events;
using VoxelBusters.NativePlugins;


public class SaveManager : MonoBehaviour
{
    public const string saveFileName = "savegame.sav";
    public const string auxSaveFileName = "auxsavegame.sav";
    public SaveGame currentSave;
    public AuxSaveGame currentAuxSave;
    public CloudSaveManager CloudManager;
    /// <summary>
    /// Set by the cloud key-value store's synchronise event; until it turns true, loads and saves
    /// use only the local files.
    /// </summary>
    bool usingCloud = false;

    public static FileLoad onFileLoad;
    public static FileSave onFileSave;

    void Awake ()
    {
        CurrencyManager.OnCurrencyChange += UpdateCurrency;
        CloudServices.KeyValueStoreDidSynchroniseEvent += UsingCloudServices;
        Abyss.death += SaveValuesToCloud;
        CloudManager.InitCloudServices();
       
    }
    void Start()
    {
        currentSave = LoadSaveFile();
        currentAuxSave = LoadAuxSaveFile();
        // Handlers get no arguments, so both saves are assigned before the event is raised.
        if (onFileLoad != null)
        onFileLoad();
    }

    void Update()
    {
       
    }

[System.Serializable]
    public class SaveGame
    {
        public int Coins;
        public int RecordScore;
        public List<string> UnlockedList;
        public string currentSkin;
        public string currentEquipable;
        public bool isAdFree;

    }
[System.Serializable]
public class AuxSaveGame
{
        public string DailyRewardClaimedTime;
        public int CurrentRewardDay;

}

    /// <summary>
    /// Accepts only the two save classes, a List of strings and a string array. Any other type name
    /// throws, which the load methods catch and treat as a corrupted file.
    /// </summary>
    sealed class SaveGameBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(SaveGame).FullName) return typeof(SaveGame);
            if (typeName == typeof(AuxSaveGame).FullName) return typeof(AuxSaveGame);
            // A generic type name embeds its element type's assembly-qualified name, so only the
            // prefix is compared.
            if (typeName.StartsWith("System.Collections.Generic.List`1[[System.String,")) return typeof(List<string>);
            if (typeName == "System.String[]") return typeof(string[]);
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }


/// <summary>
/// 
/// SAVE LOAD MANAGEMENT
/// 
/// </summary>



    void UsingCloudServices(bool enabled)
    {
        usingCloud = enabled;
    }
    public void SaveValuesToCloud ()
    {
        // Both local files are rewritten first, and SaveSaveFile also pushes the main save to the
        // cloud when cloud use is on. The synchronise request comes after that.
        SaveSaveFile(currentSave);
        SaveAuxSaveFile(currentAuxSave);
        CloudManager.Synchronise();
    }

    public void UpdateRecordScore(int Score)
    {
        currentSave.RecordScore = Score;
        SaveSaveFile(currentSave);
        SaveAuxSaveFile(currentAuxSave);
    }

    public void UpdateCurrency (int amount)
    {
        currentSave.Coins += amount;
        SaveSaveFile(currentSave);
        SaveAuxSaveFile(currentAuxSave);
    }

    public void UpdateSkins (Skin currentSkin, Skin[] skins)
    {

        currentSave.currentSkin = currentSkin.displayName;
        // Rebuilt from scratch with the display name of each skin whose isLocked is false.
        currentSave.UnlockedList.Clear();

        for (int i = 0; i < skins.Length; i++)
        {
            if (!skins[i].isLocked)
            {
                currentSave.UnlockedList.Add(skins[i].displayName);
            }
        }
        SaveSaveFile (currentSave);
        SaveAuxSaveFile(currentAuxSave);
    }

    public void PromptCloudLoad()
    {
        // The reload runs only through the question's callback. It replaces both in-memory saves
        // and raises onFileLoad again.
        ModalWindow.Instance.Question("Do you want to load from the cloud?", ReloadSaveFile);
    }

    public void ReloadSaveFile()
    {
        currentSave = LoadSaveFile();
        currentAuxSave = LoadAuxSaveFile();
        GameManager.Instance.ScoreManager.recordRainbow.ResetRainbow();
        if (onFileLoad != null)
            onFileLoad();
    }


    public SaveGame LoadSaveFile()
    {
        SaveGame Game = null;

        // With no local file, cloud data is tried first, and a default save is created only if the
        // cloud returns null. Either result is written to disk.
        if (!DoesSaveGameExist())
        {
            Game = _createSaveFromCloud();

            if (Game == null)
            {
                Game = _createSaveFile();
            }
        }
        else
        {
            // With a local file present and cloud use on, non-null cloud data takes precedence
            // over the local file.
            if (usingCloud && CloudManager._LoadCloudData () != null)
            {
                Game = CloudManager._LoadCloudData();
            }
            else
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SaveGameBinder();
                bool corrupted = false;


                using (FileStream stream = new FileStream(GetSavePath(), FileMode.Open))
                {
                    try
                    {
                        Game = formatter.Deserialize(stream) as SaveGame;
                    }
                    catch (Exception)
                    {
                        // Any exception while deserialising, including a type rejected by the
                        // binder, counts as corruption. The file is then overwritten with a new
                        // default save.
                        corrupted = true;
                    }
                }  
                if (corrupted)
                {
                    Game = _createSaveFile();
                }
            }      
        }
        return Game;
    }

    SaveGame _createSaveFile() {
                SaveGame game = new SaveGame();
                game.Coins = 0;
                game.RecordScore = 0;
                game.UnlockedList = new List<string>();
                // A new save starts with zero coins, a zero record, and one unlocked skin that is
                // also equipped.
                game.currentSkin = "Paca";
                game.UnlockedList.Add("Paca");
                game.isAdFree = false;

                SaveSaveFile (game);
                Debug.Log("created new savefile");
        return game;
    }

    public SaveGame _createSaveFromCloud ()
    {
        SaveGame game = CloudManager._LoadCloudData(); //this is nullable, mind it 
        if (game != null)
        {
            Debug.Log("Created new savefile from cloud data");
            SaveSaveFile(game);
            return game;
        }
        Debug.Log("cloud data returned as null");
        return null;
    }

    public bool SaveSaveFile(SaveGame saveGame)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        // FileMode.Create truncates an existing file before writing. On a serialise exception the
        // method returns false, with no cloud write and no onFileSave.
        using (FileStream stream = new FileStream(GetSavePath(), FileMode.Create))
        {
            try
            {
                formatter.Serialize(stream, saveGame);
            }
            catch (Exception)
            {
                return false;
            }
        }

        if (usingCloud)
        {
            CloudManager._SaveCloudData(saveGame);
            Debug.Log("cloud data saved");
        } 

        if (onFileSave != null)
            onFileSave();

        Debug.Log("file saved");
        return true;
                        
    }

    public bool DoesSaveGameExist ()
    {
        return File.Exists(GetSavePath());
    }

    private string GetSavePath()
    {
        return Path.Combine(Application.persistentDataPath, saveFileName);
    }




    /// <summary>
    /// 
    /// AUX SAVE - TEMPORARY DATA (RESETABLE)
    /// 
    /// </summary>
    public AuxSaveGame LoadAuxSaveFile ()
    {
        AuxSaveGame game = null;
        Debug.Log("Does aux save file exists? " + DoesAuxSaveGameExist());
        // With no aux file, a default with day 1 and no claim time is created and written.
        if (!DoesAuxSaveGameExist()){

            game = _createAuxSaveGame();
        }
        
        else 
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new SaveGameBinder();
            bool corrupted = false;


            using (FileStream stream = new FileStream(GetAuxSavePath(), FileMode.Open))
            {
                try
                {
                    game = formatter.Deserialize(stream) as AuxSaveGame;
                    Debug.Log("loaded aux save");
                }
                catch (Exception)
                {
                    Debug.Log("Catch");
                    corrupted = true;
                }
            }
            if (corrupted)
            {
                game = _createAuxSaveGame();
            }
        
        }
        return game;
    }

    AuxSaveGame _createAuxSaveGame ()
    {
                AuxSaveGame game = new AuxSaveGame();
                // A null claim time makes RewardManager treat the reward as never claimed.
                game.DailyRewardClaimedTime = null;
                game.CurrentRewardDay = 1; 
                SaveAuxSaveFile(game);

        return game;
    }

    /// <summary>
    /// Writes locally only; unlike SaveSaveFile, this method does no cloud write.
    /// </summary>
    public bool SaveAuxSaveFile(AuxSaveGame auxSaveGame)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        using (FileStream stream = new FileStream(GetAuxSavePath(), FileMode.Create))
        {
            try
            {
                formatter.Serialize(stream, auxSaveGame);
            }
            catch (Exception)
            {
                return false;
            }
        }

        // onFileSave fires for aux saves too, so handlers cannot tell which file was written.
        if (onFileSave != null)
            onFileSave();

        Debug.Log("aux file saved");
        return true;

    }

    public bool DoesAuxSaveGameExist()
    {
        return File.Exists(GetAuxSavePath());
    }

    private string GetAuxSavePath()
    {
        return Path.Combine(Application.persistentDataPath, auxSaveFileName);
    }

    public delegate void FileLoad();
    public delegate void FileSave();
}
