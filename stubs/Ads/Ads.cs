// Stand-ins for the ad SDKs: Unity Ads (UnityEngine.Advertisements), AppLovin, Vungle and MoPub with
// MoPubManager's events. An ad loads, shows and ends as watched, each callback on a later frame.
// AdsSetting.Available = false (or the ADS=off environment variable) makes every ad unavailable.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdsSetting
{
    public static bool Available = Environment.GetEnvironmentVariable("ADS") != "off";
    public static readonly List<string> Shown = new List<string>();
    internal static void Show(string network, string what) { Shown.Add(network + " " + what); Debug.Log("[ads] " + network + " shows " + what); }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public enum PlacementState { Ready, NotAvailable, Disabled, Waiting, NoFill }
    public class ShowOptions { public Action<ShowResult> resultCallback; public string gamerSid; }

    public static class Advertisement
    {
        /// <summary>
        /// In this stub this is always true, even before any initialization; in Unity Ads it stays
        /// false until initialization has completed.
        /// </summary>
        public static bool isInitialized { get { return true; } }
        public static bool IsReady() { return AdsSetting.Available; }
        /// <summary>
        /// The placement id is ignored in this stub, so either every placement is ready or none is,
        /// unlike Unity Ads, which answers for the given placement.
        /// </summary>
        public static bool IsReady(string placementId) { return AdsSetting.Available; }
        public static PlacementState GetPlacementState(string placementId) { return AdsSetting.Available ? PlacementState.Ready : PlacementState.NoFill; }
        public static void Show(string placementId, ShowOptions options)
        {
            if (!AdsSetting.Available) { Engine.Later(() => { if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed); }); return; }
            AdsSetting.Show("unityads", placementId);
            Engine.Later(() => { if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished); });
        }
    }
}

/// <summary>AppLovin sends its events by name to the listener objects, as Unity's SendMessage does.</summary>
public static class AppLovin
{
    private static readonly HashSet<string> listeners = new HashSet<string>();
    private static bool rewardedLoaded, interstitialLoaded;
    /// <summary>
    /// Setting the key and initializing do nothing in this stub, whereas the AppLovin SDK uses the
    /// key to initialize itself.
    /// </summary>
    public static void SetSdkKey(string key) { }
    public static void InitializeSdk() { }
    public static void SetUnityAdListener(string gameObjectName) { listeners.Add(gameObjectName); }
    private static void Send(string ev)
    {
        Engine.Later(() => { foreach (string n in listeners) { GameObject go = GameObject.Find(n); if (go) go.SendMessage("onAppLovinEventReceived", ev); } });
    }
    public static bool IsIncentInterstitialReady() { return rewardedLoaded; }
    public static void LoadRewardedInterstitial() { rewardedLoaded = AdsSetting.Available; Send(rewardedLoaded ? "LOADEDREWARDED" : "LOADREWARDEDFAILED"); }
    public static void ShowRewardedInterstitial() { ShowRewardedInterstitial(null); }
    public static void ShowRewardedInterstitial(string placement)
    {
        if (!rewardedLoaded) return;
        rewardedLoaded = false;
        AdsSetting.Show("applovin", "rewarded " + placement);
        Send("DISPLAYEDREWARDED"); Send("REWARDAPPROVED"); Send("HIDDENREWARDED");
    }
    public static bool HasPreloadedInterstitial() { return interstitialLoaded; }
    public static void PreloadInterstitial() { interstitialLoaded = AdsSetting.Available; Send(interstitialLoaded ? "LOADEDINTER" : "LOADINTERFAILED"); }
    public static void ShowInterstitial(string placement)
    {
        if (!interstitialLoaded) return;
        interstitialLoaded = false;
        AdsSetting.Show("applovin", "interstitial " + placement);
        Send("DISPLAYEDINTER"); Send("HIDDENINTER");
    }
}

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
    public bool WasCallToActionClicked { get; set; }
    public double TimeWatched { get; set; }
}

public static class Vungle
{
    private static readonly HashSet<string> loaded = new HashSet<string>();
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
    /// <summary>
    /// The app id is ignored in this stub, which only loads each placement; the Vungle SDK
    /// initializes with that app id.
    /// </summary>
    public static void init(string appId, string[] placements) { foreach (string p in placements) loadAd(p); }
    public static void loadAd(string placement)
    {
        bool ok = AdsSetting.Available;
        if (ok) loaded.Add(placement);
        Engine.Later(() => { if (adPlayableEvent != null) adPlayableEvent(placement, ok); });
    }
    public static bool isAdvertAvailable(string placement) { return loaded.Contains(placement); }
    public static void playAd(string placement)
    {
        if (!loaded.Remove(placement))
        {
            Engine.Later(() => { if (onAdFinishedEvent != null) onAdFinishedEvent(placement, new AdFinishedEventArgs { IsCompletedView = false }); });
            return;
        }
        AdsSetting.Show("vungle", placement);
        Engine.Later(() =>
        {
            if (onAdStartedEvent != null) onAdStartedEvent(placement);
            if (onAdFinishedEvent != null) onAdFinishedEvent(placement, new AdFinishedEventArgs { IsCompletedView = true, TimeWatched = 15 });
        });
    }
    public static void onPause() { }
    public static void onResume() { }
}

public enum MoPubAdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

public static class MoPub
{
    private static readonly HashSet<string> rewarded = new HashSet<string>();
    private static void Raise(Action a) { Engine.Later(a); }
    /// <summary>
    /// These plugin-loading calls do nothing in this stub, unlike MoPub, which loads the network
    /// plugins for the given ad units.
    /// </summary>
    public static void loadRewardedVideoPluginsForAdUnits(string[] ids) { }
    public static void loadInterstitialPluginsForAdUnits(string[] ids) { }
    public static void loadBannerPluginsForAdUnits(string[] ids) { }
    public static void initializeRewardedVideo() { }
    public static void requestRewardedVideo(string id)
    {
        if (AdsSetting.Available) { rewarded.Add(id); Raise(() => MoPubManager.Raise(MoPubManager.onRewardedVideoLoadedEvent, id)); }
        else Raise(() => MoPubManager.Raise(MoPubManager.onRewardedVideoFailedEvent, id));
    }
    public static bool hasRewardedVideo(string id) { return rewarded.Contains(id); }
    public static void showRewardedVideo(string id)
    {
        if (!rewarded.Remove(id)) { Raise(() => MoPubManager.Raise(MoPubManager.onRewardedVideoFailedToPlayEvent, id)); return; }
        AdsSetting.Show("mopub", "rewarded " + id);
        Raise(() =>
        {
            // The reward label and amount are fixed in this stub, whereas MoPub reports the reward
            // configured for the ad unit.
            if (MoPubManager.onRewardedVideoReceivedRewardEvent != null) MoPubManager.onRewardedVideoReceivedRewardEvent(new MoPubManager.RewardedVideoData { adUnitId = id, label = "snail", amount = 1 });
            MoPubManager.Raise(MoPubManager.onRewardedVideoClosedEvent, id);
        });
    }
    public static void requestInterstitialAd(string id)
    {
        Raise(() => MoPubManager.Raise(AdsSetting.Available ? MoPubManager.onInterstitialLoadedEvent : MoPubManager.onInterstitialFailedEvent, id));
    }
    public static void showInterstitialAd(string id)
    {
        AdsSetting.Show("mopub", "interstitial " + id);
        Raise(() => { MoPubManager.Raise(MoPubManager.onInterstitialShownEvent, id); MoPubManager.Raise(MoPubManager.onInterstitialDismissedEvent, id); });
    }
    public static void createBanner(string id, MoPubAdPosition position)
    {
        if (!AdsSetting.Available) { Raise(() => MoPubManager.Raise(MoPubManager.onAdFailedEvent, id)); return; }
        Raise(() => { if (MoPubManager.onAdLoadedEvent != null) MoPubManager.onAdLoadedEvent(50f); });
    }
    public static void showBanner(string id, bool shouldShow) { if (shouldShow) AdsSetting.Show("mopub", "banner " + id); }
    public static void destroyBanner(string id) { Debug.Log("[ads] mopub banner " + id + " removed"); }
}

public static class MoPubManager
{
    public struct RewardedVideoData { public string adUnitId, label; public float amount; }
    public static Action<string> onRewardedVideoExpiredEvent, onRewardedVideoFailedEvent, onRewardedVideoFailedToPlayEvent, onRewardedVideoClosedEvent, onRewardedVideoLoadedEvent;
    public static Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
    public static Action<string> onInterstitialFailedEvent, onInterstitialExpiredEvent, onInterstitialDismissedEvent, onInterstitialShownEvent, onInterstitialLoadedEvent;
    public static Action<float> onAdLoadedEvent;
    public static Action<string> onAdCollapsedEvent, onAdExpandedEvent, onAdFailedEvent;
    internal static void Raise(Action<string> handler, string id) { if (handler != null) handler(id); }
}
