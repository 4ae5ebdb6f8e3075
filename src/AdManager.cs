/*
 * Shows ads through the Enhance plugin. Player deaths from the Abyss.death event are counted, and
 * an interstitial is shown once enough have built up. Rewarded-ad readiness checks and playback
 * are wrapped for callers. The single scene instance is reached through Instance, which searches
 * the scene when no instance is cached.
 */
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public string iOS_GameID;
    public string Android_GameID;

    public int DeathsPerAd;
    private int _deathsSinceLastAd;

    private static AdManager _instance;

    public static AdManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<AdManager>();
            }

            return _instance;
        }
    }

    private void Awake() {

        // Awake only removes duplicates. _instance itself is filled lazily by the Instance getter.
        if (_instance != null && _instance != this) {
            Destroy(gameObject);
            return;
        }

        // Every death now runs enhanceAdLauncher once.
        Abyss.death += enhanceAdLauncher;
    }

    public void enhanceAdLauncher() {
        if (!GameManager.Instance.SaveManager.currentSave.isAdFree) {
            _deathsSinceLastAd += 1;
            // Example: with DeathsPerAd 3, the third death shows an ad if the score is above 10,
            // and the count resets. A death at score 10 or less still counts, so the next death at
            // a higher score shows the ad.
            if (
              _deathsSinceLastAd >= DeathsPerAd &&
              GameManager.Instance.ScoreManager.Score > 10) {
                Enhance.ShowInterstitialAd("default");
                _deathsSinceLastAd = 0;
            }
        }
    }

    public void WatchRewardAd(Action<Enhance.RewardType, int> Success, Action Failure, Action Unavaliable) {
        Debug.Log("Ad manager Ad launched");
        // When no rewarded ad is ready, none of the three callbacks is invoked.
        if (Enhance.IsRewardedAdReady("NEUTRAL")) {
            Enhance.ShowRewardedAd(Success, Failure, Unavaliable);
            Debug.Log("Ad manager Ad was ready");
        }
    }

    public bool IsRewardAdAvaliable() {
        return Enhance.IsRewardedAdReady("NEUTRAL");
    }

    public bool IsInterstitialAdAvaliable() {
        return Enhance.IsInterstitialReady("default");
    }
}
