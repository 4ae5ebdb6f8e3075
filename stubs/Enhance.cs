// Stand-in for the Enhance SDK: ads, data consent and in-app purchases. Not the SDK: nothing is shown or sold.
// Ads print a line; billing answers unpaid unless a test's own call (PayNextPurchase) says otherwise.
using System;
using UnityEngine;

public static class Enhance
{
    public enum RewardType { ITEM, COINS }

    const string ConsentKey = "Enhance.ServiceTermsOptIn";
    static bool _rewardedAdsUnavailable;
    static bool _nextPurchasePaid;

    static Enhance() { Engine.OnNewScene += () => _rewardedAdsUnavailable = _nextPurchasePaid = false; }

    /// <summary>Only a test calls this: rewarded ads fail to show until the next scene.</summary>
    public static void MakeRewardedAdsUnavailable() { _rewardedAdsUnavailable = true; }

    /// <summary>Only a test calls this: the next purchase is paid.</summary>
    public static void PayNextPurchase() { _nextPurchasePaid = true; }

    public static void ShowInterstitialAd(string placement) { Debug.Log("Ad: interstitial shown (" + placement + ")"); }
    public static bool IsInterstitialReady(string placement) { return true; }
    public static bool IsRewardedAdReady(string placement) { return true; }

    public static void ShowRewardedAd(Action<RewardType, int> onRewardGranted, Action onRewardDeclined, Action onRewardUnavailable)
    {
        if (_rewardedAdsUnavailable)
        {
            onRewardUnavailable();
            return;
        }
        Debug.Log("Ad: rewarded ad shown");
        onRewardGranted(RewardType.ITEM, 1);
    }

    public static void RequiresDataConsentOptIn(Action onRequired, Action onNotRequired)
    {
        if (PlayerPrefs.GetInt(ConsentKey) == 1) onNotRequired(); else onRequired();
    }

    public static void ServiceTermsOptIn() { PlayerPrefs.SetInt(ConsentKey, 1); }

    public static class Purchases
    {
        public static bool IsSupported() { return true; }
        public static string GetDisplayPrice(string sku, string defaultPrice) { return defaultPrice; }

        public static void AttemptPurchase(string sku, Action onPurchaseSuccess, Action onPurchaseFailed)
        {
            bool paid = _nextPurchasePaid;
            _nextPurchasePaid = false;
            Debug.Log("Purchase of " + sku + (paid ? ": paid" : ": unpaid"));
            if (paid) onPurchaseSuccess(); else onPurchaseFailed();
        }
    }

    public static class InAppStore
    {
        public static event Action OnInitIAP;
        static InAppStore() { Engine.OnNewScene += () => OnInitIAP = null; }
    }
}
