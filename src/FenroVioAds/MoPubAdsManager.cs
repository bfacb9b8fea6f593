/*
 * Implements AdProvider on top of the MoPub SDK for rewarded videos, interstitials and a banner.
 * Initialize must run first: it merges the three placement-name to ad-unit-ID maps into
 * _placementsDic and subscribes to the SDK's events, and every public call looks up its placement
 * there. A rewarded play shows the video if it is loaded, or otherwise requests it and plays it
 * from the loaded callback. Interstitials are tracked by per-unit ready flags, loaded with one
 * delayed retry, and may be shown automatically once loaded. Each request, fill and display is
 * also reported through ObdeRexManager and the Ltv event sender.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenroVioAds {

  public class MoPubAdsManager : MonoBehaviour, AdProvider {
    private Dictionary<string, string> _placementsDic;

    // Rewarded Ad stuff
    private bool _showRewardVideoOnceLoaded;
    /// <summary>
    /// Keeps repeated play requests from sending duplicate rewarded requests while one is in
    /// flight.
    /// </summary>
    private bool _isRequestingRewardVideo;
    /// <summary>
    /// Set by cancelRewardVideo and cleared only by playRewardVideo; while set, no result events
    /// fire and no pending play starts.
    /// </summary>
    private bool _rewardVideoCanceled;

    // Interstitial ad stuff
    private bool showNextInterstitial;
    /// <summary>
    /// Last placement passed to playInterstitialAd; the shown, dismissed and displayed reports use
    /// it.
    /// </summary>
    private string _selectedInterstitialPlacement;
    private string _selectedVideoRewardPlacement;

    // Banner ad stuff
    private bool _isBannerCreated;
    public bool IsBannerCreated { get { return _isBannerCreated; } }
    private string _selectedBannerPlacement;

    //timer retry stuff
    static private float autoRetryLoadDelay = 5f;
    private bool _isInterstitialLoading;
    /// <summary>
    /// Reset to nbInterstitialLoadRetry on each prepare. With 1 and a 5 s delay, a failed load is
    /// retried once after 5 s, and a second failure stops there.
    /// </summary>
    private int _interstitialLoadRetryCountdown;
    static private int nbInterstitialLoadRetry = 1;
    static private float loadRetryDelay = 5f;
    /// <summary>
    /// A fresh Guid for each interstitial request, sent with both the requested and displayed
    /// events; failure, expiry and display reset it to Guid.Empty.
    /// </summary>
    private System.Guid adID;

    /// <summary>
    /// Reward Events
    /// </summary>
    public event RewardAdFinishedWithSuccessDelegate rewardFinishedSuccessfullyEvent;
    public event RewardAdStartDelegate rewardAdStartEvent;
    public event RewardAdFinishedWithFailureDelegate rewardFinishedWithFailureEvent;

    public event IntersitialClosed intersitialClosed;
    public event IntersitialDisplayed intersitialDisplayed;
    public event IntersitialWillDisplay intersitialWillDisplay;

    public event BannerDisplayed bannerDisplayed;

    /// <summary>
    /// False only between showing a rewarded video and either its reward or the check after close.
    /// </summary>
    private bool _isRewardReceived = true;

    /// <summary>
    /// Ready state per ad unit ID, not per placement name.
    /// </summary>
    private Dictionary<string, bool> _interstitialReady = new Dictionary<string, bool>();

    public void Initialize(
        Dictionary<string, string> adIds,
        Dictionary<string, string> interstitialIds,
        Dictionary<string, string> bannerID) {

      // Dictionary.Add throws on a repeated key, so placement names must be unique across all
      // three maps.
      _placementsDic = new Dictionary<string, string>();
      foreach (KeyValuePair<string, string> adID in adIds) {
        _placementsDic.Add(adID.Key, adID.Value);
      }
      foreach (KeyValuePair<string, string> adID in interstitialIds) {
        _placementsDic.Add(adID.Key, adID.Value);
      }
      foreach (KeyValuePair<string, string> adID in bannerID) {
        _placementsDic.Add(adID.Key, adID.Value);
      }


      MoPub.loadRewardedVideoPluginsForAdUnits(adIds.Values.ToArray());
      MoPub.loadInterstitialPluginsForAdUnits(interstitialIds.Values.ToArray());
      MoPub.loadBannerPluginsForAdUnits(bannerID.Values.ToArray());

      MoPub.initializeRewardedVideo();

      /// Reward Events

      MoPubManager.onRewardedVideoExpiredEvent += (string id) => {
        // An expired rewarded video is requested again at once.
        MoPub.requestRewardedVideo(id);
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Requested, id, id);
      };

      MoPubManager.onRewardedVideoFailedEvent += (string id) => {
        // Clearing the flag lets the next play request send a new request.
        _isRequestingRewardVideo = false;
        if (rewardFinishedWithFailureEvent != null && !_rewardVideoCanceled) {
          rewardFinishedWithFailureEvent(_selectedVideoRewardPlacement);
        }
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Filled, id + ObdeRexConstants.Value_Ad_Filled_Fail, id);
      };

      MoPubManager.onRewardedVideoFailedToPlayEvent += (string id) => {
        if (rewardFinishedWithFailureEvent != null && !_rewardVideoCanceled) {
          rewardFinishedWithFailureEvent(_selectedVideoRewardPlacement);
        }
      };

      // Marks the reward as received so the close check below does not also report failure.
      MoPubManager.onRewardedVideoReceivedRewardEvent += (MoPubManager.RewardedVideoData id) => {
        if (rewardFinishedSuccessfullyEvent != null && !_rewardVideoCanceled) {
          rewardFinishedSuccessfullyEvent(_selectedVideoRewardPlacement);
        }
        _isRewardReceived = true;
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Displayed_From_Event_completed, id.adUnitId, id.adUnitId);
      };

      // The check waits half a second, so a reward callback arriving shortly after the close still
      // counts as success.
      MoPubManager.onRewardedVideoClosedEvent += (string id) => {
        StartCoroutine(waitForEndOfRewardVideoAd());
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Displayed_From_Event, id, id);
      };

      MoPubManager.onRewardedVideoLoadedEvent += (string id) => {
        // Cleared before the pending-play check so a failed show path can request again.
        _isRequestingRewardVideo = false;

        // Covers a play request made while nothing was loaded, unless it was cancelled since.
        if (_showRewardVideoOnceLoaded) {
          InternalPlayRewardVideo(_selectedVideoRewardPlacement);
        }
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Filled, id + ObdeRexConstants.Value_Ad_Filled_Success, id);
      };

      /// Interstitial Events

      MoPubManager.onInterstitialFailedEvent += (string id) => {
        // Failure and expiry both clear the loading flag and the ready state, so the retry below
        // can send a new request.
        _isInterstitialLoading = false;
        adID = System.Guid.Empty;
        print("failed");
        _interstitialReady[id] = false;
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Filled, id + ObdeRexConstants.Value_Ad_Filled_Fail, id);
        retryLoadInterstitial(id, loadRetryDelay);
      };

      MoPubManager.onInterstitialExpiredEvent += (string id) => {
        _isInterstitialLoading = false;
        adID = System.Guid.Empty;
        print("expired");
        _interstitialReady[id] = false;
        retryLoadInterstitial(id, loadRetryDelay);
      };

      MoPubManager.onInterstitialDismissedEvent += (string id) => {
        // Reports the placement of the last playInterstitialAd call rather than the ad unit id.
        intersitialClosed(_selectedInterstitialPlacement);
      };

      MoPubManager.onInterstitialShownEvent += (string id) => {
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Displayed_From_Event, id, id);
        intersitialDisplayed(_selectedInterstitialPlacement);
      };

      MoPubManager.onInterstitialLoadedEvent += (string id) => {
        _isInterstitialLoading = false;
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Filled, id + ObdeRexConstants.Value_Ad_Filled_Success, id);
        // A show was requested while nothing was ready. If interstitials are inhibited the ad is
        // kept as ready; otherwise it is shown at once.
        if (showNextInterstitial) {
          showNextInterstitial = false;
          if (AdManager.instance.inhibitInterstitials) {
            _interstitialReady[id] = true;
          }
          else {
            ApplicationGraph.GetLtvEventSender().SendAdDisplayedEvent(adID.ToString());
            adID = System.Guid.Empty;
            if (intersitialWillDisplay != null) {
              intersitialWillDisplay();
            }
            MoPub.showInterstitialAd(id);
            ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Displayed, id, id);
            _interstitialReady[id] = false;
          }
        }
        else {
          _interstitialReady[id] = true;
        }
      };

      /// Banner Events

      MoPubManager.onAdLoadedEvent += (float height) => {
        // Fires after createBanner; the banner is shown for the most recent DisplayBanner
        // placement.
        _isBannerCreated = true;
        MoPub.showBanner(_placementsDic[_selectedBannerPlacement], true);
        if(bannerDisplayed != null){
          bannerDisplayed(_selectedBannerPlacement);
        }
      };

      MoPubManager.onAdCollapsedEvent += (string variable) => {
      };

      MoPubManager.onAdExpandedEvent += (string variable) => {
      };

      MoPubManager.onAdFailedEvent += (string variable) => {
      };

      // The banner is marked not created even when Initialize runs again.
      _isBannerCreated = false;
    }

    public void playRewardVideo(string placement) {
      // Clears an earlier cancel so this new request is not suppressed.
      _rewardVideoCanceled = false;
      InternalPlayRewardVideo(placement);
    }

    // Banner Ads stuff

    public void DisplayBanner(bool visible, string placement) {
      // Hiding destroys the banner, so the next visible call creates it again and waits for the
      // loaded event. Hiding when none exists does nothing.
      _selectedBannerPlacement = placement;
      string adUnitId = _placementsDic[placement];
      if (!visible && _isBannerCreated) {
        MoPub.destroyBanner(adUnitId);
        _isBannerCreated = false;
      }
      else if (visible) {
        if (_isBannerCreated) {
          // Passes !inhibitInterstitials as the SDK's show flag.
          MoPub.showBanner(adUnitId, !AdManager.instance.inhibitInterstitials);
          if(bannerDisplayed != null){
            bannerDisplayed(_selectedBannerPlacement);
          }
        }
        else {
          MoPub.createBanner(adUnitId, MoPubAdPosition.BottomCenter);
        }
      }
    }

    private void InternalPlayRewardVideo(string placement) {
      if (_rewardVideoCanceled) {
        return;
      }
      _selectedVideoRewardPlacement = placement;
      string adUnitId = _placementsDic[_selectedVideoRewardPlacement];

      // If the unit is loaded it is shown now; otherwise the placement is remembered and playback
      // happens in the loaded callback.
      if (MoPub.hasRewardedVideo(adUnitId)) {
        _showRewardVideoOnceLoaded = false;
        _isRewardReceived = false;
        MoPub.showRewardedVideo(adUnitId);
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Displayed, adUnitId, adUnitId);
        if(rewardAdStartEvent != null){
          rewardAdStartEvent(placement);
        }
      }
      else {
        _showRewardVideoOnceLoaded = true;
        if (!_isRequestingRewardVideo) {
          _isRequestingRewardVideo = true;
          MoPub.requestRewardedVideo(adUnitId);
          ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Requested, adUnitId, adUnitId);
        }
      }
    }

    public void cancelRewardVideo(){
      _rewardVideoCanceled = true;
    }

    public void cancelLoadInterstitial() {
      // Only drops the auto-show; a request already sent still completes and marks the unit ready.
      showNextInterstitial = false;
    }

    // Interstitial ads stuff
    public string adServiceName() {
      return Ltv.AdServiceName.MopubAdServiceName;
    }

    // Returns wether we should wait for the ad to be ready (and trigger call back).
    public bool playInterstitialAd(string placement, bool waitForReady = true) 
   { 
     // Unknown placements throw from the dictionary lookup.
     _selectedInterstitialPlacement = placement;
     string adUnitId = _placementsDic[placement];


     // A ready unit is shown at once and marked not ready, so the next show needs a new load.
     if (_interstitialReady.ContainsKey(adUnitId) && _interstitialReady[adUnitId]) {

      ApplicationGraph.GetLtvEventSender().SendAdDisplayedEvent(adID.ToString());
      adID = System.Guid.Empty;

      if (intersitialWillDisplay != null) {
        intersitialWillDisplay();
      }
      MoPub.showInterstitialAd(adUnitId);
      ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Displayed, adUnitId, adUnitId);
      _interstitialReady[adUnitId] = false;
      return true;
    }
    // With waitForReady false the ad is only preloaded, and the caller gets false and no callback.
    prepareInterstitialAd (placement);
    showNextInterstitial = waitForReady;
    return waitForReady;
  }

    public void prepareInterstitialAd(string placement) {
      string adUnitId = _placementsDic[placement];

      // A placement mapped to null is ignored; an unknown one already threw on the lookup above.
      if (adUnitId == null) {
        return;
      }
      _interstitialLoadRetryCountdown = nbInterstitialLoadRetry;
      // The first attempt has no delay; only retries wait.
      StartCoroutine(internalPrepareInterstitialAd(adUnitId, 0));
    }

    private void retryLoadInterstitial(string id, float delay) {
      if (_interstitialLoadRetryCountdown <= 0) {
        return;
      }
      _interstitialLoadRetryCountdown--;
      StartCoroutine(internalPrepareInterstitialAd(id, delay));
    }

    IEnumerator internalPrepareInterstitialAd(string id, float delay) {
      yield return new WaitForSeconds(delay);
      // Requests only when no interstitial load is in flight and this unit is not already ready,
      // so overlapping prepares and retries do not duplicate requests.
      if (!_isInterstitialLoading &&
         (!_interstitialReady.ContainsKey(id) || !_interstitialReady[id])) {

        _isInterstitialLoading = true;
        adID = System.Guid.NewGuid();
        ApplicationGraph.GetLtvEventSender().SendAdRequestedEvent(adID.ToString());
        MoPub.requestInterstitialAd(id);
        ObdeRexManager.instance.sendMopubMediationEvent(ObdeRexConstants.Type_Ad_Requested, id, id);
      }
    }

    public void onInterstitialDisplayed(string adServiceName) {
      string placementName = "unknown";
      // Only the death placement has a name; any other placement is reported as "unknown".
      if (AdsConstant.deathInterstitialPlacement == _selectedInterstitialPlacement) {
        placementName = Ltv.AdServicePlacementName.DeathInterstitial;
      }
      ApplicationGraph.GetLtvEventSender().SendInterstitialShowEvent(adServiceName, placementName);
    }

    public void onBannerDisplayed(string adServiceName) {
      ApplicationGraph.GetLtvEventSender().SendBannerShowEvent(adServiceName, Ltv.AdServicePlacementName.Banner);
    }
    
    private IEnumerator waitForEndOfRewardVideoAd() {
      yield return new WaitForSeconds(0.5f);
      // Failure is reported only when no reward arrived during the wait; the flag is then reset
      // for the next video.
      if (!_isRewardReceived && rewardFinishedWithFailureEvent != null && !_rewardVideoCanceled) {
        rewardFinishedWithFailureEvent(_selectedVideoRewardPlacement);
      }
      _isRewardReceived = true;
    }
}
}
