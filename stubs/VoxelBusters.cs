// Stand-in for the VoxelBusters Native Plugins: NPBinding.CloudServices and NPBinding.GameServices.
// The cloud key-value store is a small working replacement: the "cloud" is one JSON file (CloudServices.StorePath,
// by default cloud/keyvaluestore.json under persistentDataPath); this device's copy, with what it last synced,
// is keyvaluestore.json under persistentDataPath. Sign-in and the leaderboard are plain stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eCloudDataStoreValueChangeReason { CHANGED_FROM_SERVER, INITIAL_SYNCH, QUOTA_VIOLATION, ACCOUNT_CHANGE }
    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }

    public static class NPBinding
    {
        public static CloudServices CloudServices { get; private set; } = new CloudServices();
        public static GameServices GameServices { get; private set; } = new GameServices();

        static NPBinding()
        {
            Engine.OnNewScene += () =>
            {
                CloudServices = new CloudServices();
                GameServices = new GameServices();
            };
        }
    }

    public class CloudServices
    {
        public static event Action<bool> KeyValueStoreDidInitialiseEvent;
        public static event Action<bool> KeyValueStoreDidSynchroniseEvent;
        public static event Action<eCloudDataStoreValueChangeReason, string[]> KeyValueStoreDidChangeExternallyEvent;

        /// <summary>Setting: the file that plays the cloud; null for cloud/keyvaluestore.json under persistentDataPath.</summary>
        public static string StorePath { get; set; }

        class Store
        {
            public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, string> Synced { get; set; } = new Dictionary<string, string>();
            public bool HasSynced { get; set; }
        }

        Store _local = new Store();

        static string CloudPath { get { return StorePath ?? Path.Combine(Application.persistentDataPath, "cloud", "keyvaluestore.json"); } }
        static string LocalPath { get { return Path.Combine(Application.persistentDataPath, "keyvaluestore.json"); } }

        static CloudServices()
        {
            Engine.OnNewScene += () =>
            {
                KeyValueStoreDidInitialiseEvent = null;
                KeyValueStoreDidSynchroniseEvent = null;
                KeyValueStoreDidChangeExternallyEvent = null;
            };
        }

        public void Initialise()
        {
            if (File.Exists(LocalPath)) _local = JsonSerializer.Deserialize<Store>(File.ReadAllText(LocalPath));
            KeyValueStoreDidInitialiseEvent?.Invoke(true);
        }

        /// <summary>Takes the keys that others changed in the cloud since this device last synced, sends this device's changes.</summary>
        public void Synchronise()
        {
            Dictionary<string, string> cloud = File.Exists(CloudPath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(CloudPath)).ToDictionary(p => p.Key, p => p.Value.GetRawText())
                : new Dictionary<string, string>();
            string[] fromCloud = cloud.Keys.Union(_local.Synced.Keys).Where(k => Changed(cloud, _local.Synced, k)).ToArray();
            bool initial = !_local.HasSynced && cloud.Count > 0;
            foreach (string key in _local.Values.Keys.Union(_local.Synced.Keys).Where(k => Changed(_local.Values, _local.Synced, k) && !fromCloud.Contains(k)).ToArray())
            {
                if (_local.Values.TryGetValue(key, out string value)) cloud[key] = value; else cloud.Remove(key);
            }
            _local.Values = new Dictionary<string, string>(cloud);
            _local.Synced = new Dictionary<string, string>(cloud);
            _local.HasSynced = true;
            Directory.CreateDirectory(Path.GetDirectoryName(CloudPath));
            File.WriteAllText(CloudPath, "{" + string.Join(",", cloud.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value)) + "}");
            Save();
            KeyValueStoreDidSynchroniseEvent?.Invoke(true);
            if (fromCloud.Length > 0)
                KeyValueStoreDidChangeExternallyEvent?.Invoke(initial ? eCloudDataStoreValueChangeReason.INITIAL_SYNCH : eCloudDataStoreValueChangeReason.CHANGED_FROM_SERVER, fromCloud);
        }

        static bool Changed(Dictionary<string, string> now, Dictionary<string, string> before, string key)
        {
            now.TryGetValue(key, out string a);
            before.TryGetValue(key, out string b);
            return a != b;
        }

        void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(LocalPath, JsonSerializer.Serialize(_local));
        }

        T Get<T>(string key) { return _local.Values.TryGetValue(key, out string json) ? JsonSerializer.Deserialize<T>(json) : default(T); }

        void Set(string key, object value)
        {
            _local.Values[key] = JsonSerializer.Serialize(value);
            Save();
        }

        public double GetDouble(string key) { return Get<double>(key); }
        public string GetString(string key) { return Get<string>(key); }
        public bool GetBool(string key) { return Get<bool>(key); }
        public IList GetList(string key) { return Get<List<string>>(key); }
        public void SetDouble(string key, double value) { Set(key, value); }
        public void SetString(string key, string value) { Set(key, value); }
        public void SetBool(string key, bool value) { Set(key, value); }
        public void SetList(string key, IList value) { Set(key, value); }

        public void RemoveKey(string key)
        {
            _local.Values.Remove(key);
            Save();
        }
    }

    public class LocalUser
    {
        /// <summary>Only a test sets this, before the scene loads: the sign-in then fails.</summary>
        public bool SignInRefused;

        /// <summary>
        /// Calls back at once with success unless SignInRefused is set, and shows no sign-in view,
        /// where the plugin signs in through the platform's game service.
        /// </summary>
        public void Authenticate(Action<bool, string> onCompletion)
        {
            onCompletion(!SignInRefused, SignInRefused ? "The user did not sign in" : null);
        }

        public override string ToString() { return "Local user (stand-in)"; }
    }

    public class GameServices
    {
        public delegate void GameServiceViewClosed(string error);
        public delegate void ReportScoreCompletion(bool success, string error);

        readonly Dictionary<string, long> _best = new Dictionary<string, long>();

        public LocalUser LocalUser { get; } = new LocalUser();

        /// <summary>
        /// Always true here, while the plugin reports whether the platform's game service is
        /// available on the device.
        /// </summary>
        public bool IsAvailable() { return true; }

        public void ReportScoreWithGlobalID(string leaderboardID, long score, ReportScoreCompletion onCompletion)
        {
            if (!_best.TryGetValue(leaderboardID, out long best) || score > best) _best[leaderboardID] = score;
            onCompletion(true, null);
        }

        /// <summary>
        /// Logs the best score kept for the ID and calls onClosed at once with no error, where the
        /// plugin opens the platform's leaderboard view and calls back when the player closes it.
        /// </summary>
        public void ShowLeaderboardUIWithGlobalID(string leaderboardID, eLeaderboardTimeScope timeScope, GameServiceViewClosed onClosed)
        {
            _best.TryGetValue(leaderboardID, out long best);
            Debug.Log("Leaderboard " + leaderboardID + " (" + timeScope + "): best " + best);
            onClosed(null);
        }
    }
}
