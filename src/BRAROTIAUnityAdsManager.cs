/*
 * Connects Unity Ads to the mediation layer. Each call maps a mediation placement id to a Unity
 * Ads placement through AdsConstant.unityAdsPlacements, reads that placement's state from the SDK,
 * and reports the outcome through the caller's completion callback and through mediation events.
 * Preparing loads nothing. It only inspects the current state, so any state other than Ready ends
 * in fail at once. Showing an ad passes a result callback to Advertisement.Show, which reports
 * completion and calls the caller's delegates after the ad closes. Every event goes through
 * eventDelegate, so the owner has to assign it before any of these methods run.
 */
using System;
using System.Linq;
using UnityEngine;
using FenroVioAds;
using UnityEngine.Advertisements;

public class BRAROTIAUnityAdsManager : BRAROTIAAdvertiserManager
{
    /// <summary>
    /// Sets the id that ObdeRexManager matches against the advertiser ids in the fetched config, so
    /// this manager can be picked for a placement.
    /// </summary>
    void Awake()
    {
        this.advertiserId = ObdeRexConstants.Advertiser_Unity_Ads;
    }

    /// <summary>
    /// Does nothing. ObdeRexManager does not call it for this manager, and readiness comes only
    /// from the SDK's placement state.
    /// </summary>
    public override void initialize(string appId, string[] placements)
    {
    }
        
    public override void prepareInterstitialAd(string mediationPlacementId, float timeout, Action<BRAROTIAAdvertiserCompletionStatus> completionAction)
    {        
        // A null result means the mediation id has no Unity Ads entry.
        string unityPlacementId = this.unityAdsPlacementForMediationPlacementId(mediationPlacementId);
        if (unityPlacementId == null) {
            // This event carries the mediation id, because there is no Unity Ads id to report.
            this.SendAdNotRequestedUnknownAdvertiserPlacementEvent(mediationPlacementId);
            completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
            return;
        }
        this.SendAdRequestedEvent(unityPlacementId);
        // The state is read synchronously, so every case below calls completionAction before the
        // method returns.
        PlacementState state = Advertisement.GetPlacementState(unityPlacementId);
        switch (state)
        {
            case PlacementState.Disabled:
                this.SendAdFilledDisabledEvent(unityPlacementId);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementState.NotAvailable:
                this.SendAdFilledNotAvailableEvent(unityPlacementId);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementState.NoFill:
                this.SendAdFilledEvent(unityPlacementId, PlacementFillStatus.fail);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            // Waiting is treated as a failure with its own event, so the mediation moves to the
            // next advertiser instead of waiting here.
            case PlacementState.Waiting:
                this.SendAdFilledWaitingEvent(unityPlacementId);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            // Ready is the only state that reports success. ObdeRexManager then marks the
            // placement as loaded.
            case PlacementState.Ready:
                this.SendAdFilledEvent(unityPlacementId, PlacementFillStatus.success);
                completionAction(BRAROTIAAdvertiserCompletionStatus.success);
                break;
        }
    }

    public override bool isReadyToDisplayInterstitial(string mediationPlacementId)
    {
        string unityPlacementId = this.unityAdsPlacementForMediationPlacementId(mediationPlacementId);
        if (unityPlacementId == null) {
            return false;
        }
        // Readiness comes straight from the SDK, so a placement that was Ready during prepare can
        // be false here if the ad has since become unavailable.
        return Advertisement.IsReady(unityPlacementId);
    }
        
    public override void displayInterstitial(string mediationPlacementId, IntersitialClosed intersitialClosedDelegate = null, IntersitialDisplayed intersitialDisplayedDelegate = null)
    {
        // When the ad is not ready, nothing happens and neither delegate is called.
        if (this.isReadyToDisplayInterstitial(mediationPlacementId)) {
            // The id cannot be null here, because a missing mapping already made the readiness
            // check return false.
            string unityPlacementId = this.unityAdsPlacementForMediationPlacementId(mediationPlacementId);


            // The result callback runs once the ad is closed. The closed delegate fires for every
            // result, and only Finished also sends the completed event.
            ShowOptions options = new ShowOptions {
                resultCallback = result => {
                    this.SendAdDisplayedFromEventEvent(unityPlacementId);
                    if (result == ShowResult.Finished) {
                        this.SendAdDisplayedFromEventCompletedEvent(unityPlacementId);
                    }
                    if (intersitialClosedDelegate != null) {
                        intersitialClosedDelegate(mediationPlacementId);
                    }
                }
            };
            Advertisement.Show(unityPlacementId, options);
            // The displayed event and delegate fire right after Show returns, before the result
            // callback. This order reflects when the ad started, not how it ended.
            this.SendAdDisplayedEvent(unityPlacementId);
            if (intersitialDisplayedDelegate != null) {
                intersitialDisplayedDelegate(mediationPlacementId);
            }
        }
    }

    /// <summary>
    /// Uses the same state gate as prepareInterstitialAd, but on Ready it shows the ad immediately
    /// instead of only reporting that it could.
    /// </summary>
    public override void displayRewardVideoAd(string mediationPlacementId, float timeout, RewardAdFinishedWithSuccessDelegate successDelegate, RewardAdFinishedWithFailureDelegate failureDelegate, RewardAdStartDelegate startDelegate, Action<BRAROTIAAdvertiserCompletionStatus> completionAction)
    {
        string unityPlacementId = this.unityAdsPlacementForMediationPlacementId(mediationPlacementId);
        if (unityPlacementId == null) {
            this.SendAdNotRequestedUnknownAdvertiserPlacementEvent(mediationPlacementId);
            completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
            return;
        }
        this.SendAdRequestedEvent(unityPlacementId);
        PlacementState state = Advertisement.GetPlacementState(unityPlacementId);
        switch (state)
        {
            case PlacementState.Disabled:
                this.SendAdFilledDisabledEvent(unityPlacementId);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementState.NotAvailable:
                this.SendAdFilledNotAvailableEvent(unityPlacementId);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementState.NoFill:
                this.SendAdFilledEvent(unityPlacementId, PlacementFillStatus.fail);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementState.Waiting:
                this.SendAdFilledWaitingEvent(unityPlacementId);
                completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementState.Ready:
                this.SendAdFilledEvent(unityPlacementId, PlacementFillStatus.success);

                // Finished leads to the success delegate, while Skipped and Failed both lead to
                // the failure delegate. The displayed-from-event report is sent first in every
                // case.
                ShowOptions options = new ShowOptions {
                    resultCallback = result => {
                        this.SendAdDisplayedFromEventEvent(unityPlacementId);
                        switch (result) {
                            case ShowResult.Finished:
                                this.SendAdDisplayedFromEventCompletedEvent(unityPlacementId);
                                if (successDelegate != null) {
                                    successDelegate(mediationPlacementId);
                                }
                                break;
                            case ShowResult.Skipped:
                            case ShowResult.Failed:
                                if (failureDelegate != null) {
                                    failureDelegate(mediationPlacementId);
                                }
                                break;
                        }
                    }
                };
                Advertisement.Show(unityPlacementId, options);
                this.SendAdDisplayedEvent(unityPlacementId);
                if (startDelegate != null) {
                    startDelegate(mediationPlacementId);
                }
                // Success is reported as soon as Show is called, so the mediation walk stops here
                // whatever the viewer later does with the ad.
                completionAction(BRAROTIAAdvertiserCompletionStatus.success);
                break;
        }
    }

    /// <summary>
    /// Returns null when the mediation id has no Unity Ads entry. Callers treat that as an unknown
    /// placement.
    /// </summary>
    public string unityAdsPlacementForMediationPlacementId(string placementId)
    {
        string unityPlacementId;
        if (AdsConstant.unityAdsPlacements.TryGetValue(placementId, out unityPlacementId)) {
            return unityPlacementId;
        }
        return null;
    }

    /// <summary>
    /// Reverse lookup by value. It returns the first key whose value equals the Unity placement id,
    /// and First throws InvalidOperationException if no value matches, so every id passed in must
    /// come from unityAdsPlacements.
    /// </summary>
    public override string mediationPlacementIdForPlacementId(string placementId)
    {
        return AdsConstant.unityAdsPlacements.Where(x => x.Value.Equals(placementId)).First().Key;
    }

    // BRAROTIAEventSender
    public void SendAdFilledNotAvailableEvent(string placementId)
    {
        // The value joins the Unity placement id with a suffix constant. The last argument maps
        // that id back to its mediation id, so the event can be tagged with that placement's rule
        // id.
        this.eventDelegate .sendMediationEvent(
            this.advertiserId,
            ObdeRexConstants.Type_Ad_Filled,
            placementId + ObdeRexConstants.Value_Ad_Filled_Not_Available,
            this.mediationPlacementIdForPlacementId(placementId));
    }

    public void SendAdFilledDisabledEvent(string placementId)
    {
        // Same shape as the not-available event, using the disabled suffix.
        this.eventDelegate.sendMediationEvent(
            this.advertiserId,
            ObdeRexConstants.Type_Ad_Filled,
            placementId + ObdeRexConstants.Value_Ad_Filled_Disable,
            this.mediationPlacementIdForPlacementId(placementId));
    }

    public void SendAdFilledWaitingEvent(string placementId)
    {
        // Same shape as the not-available event, using the waiting suffix.
        this.eventDelegate.sendMediationEvent(
            this.advertiserId,
            ObdeRexConstants.Type_Ad_Filled,
            placementId + ObdeRexConstants.Value_Ad_Filled_Waiting,
            this.mediationPlacementIdForPlacementId(placementId));
    }
}
