/*
 * Abstract base for ad-network adapters. Subclasses implement initialization, interstitial
 * preparation and display, and reward video display. The base class provides event helpers that
 * report mediation events through eventDelegate. Each helper sends advertiserId, an event type
 * constant, the placement id (with a status suffix for fills), and the mediation placement id from
 * mediationPlacementIdForPlacementId. That lookup returns an empty string unless a subclass
 * overrides it. eventDelegate must be assigned before any Send helper is called, because every
 * helper calls it directly.
 */
using UnityEngine;
using System;

public abstract class BRAROTIAAdvertiserManager : MonoBehaviour
{
    /// <summary>
    /// Status handed to the completionAction callbacks of prepareInterstitialAd and
    /// displayRewardVideoAd; fail is 0 and the others follow as 1, 2 and 3.
    /// </summary>
    public enum BRAROTIAAdvertiserCompletionStatus
    {
        fail = 0,
        loading,
        waiting,
        success
    }

    /// <summary>
    /// Outcome of a fill attempt, read by SendAdFilledEvent to pick which suffix is appended to the
    /// placement id.
    /// </summary>
    public enum PlacementFillStatus
    {
        success = 0,
        fail,
        timeout,
        forceSuccess,
        succesAfterTimeout
    }

    /// <summary>
    /// Receiver of every mediation event sent by the helpers below; it is dereferenced without a
    /// null check.
    /// </summary>
    public BRAROTIAAdvertiserManagerEventDelegate eventDelegate;
    /// <summary>
    /// Identifies this network as the first argument of every event; empty until a subclass or the
    /// inspector sets it.
    /// </summary>
    public string advertiserId = string.Empty;

    public abstract void initialize(string appId, string[] placements);

    /// <summary>
    /// timeout bounds how long the preparation may take; the outcome is reported through
    /// completionAction as a completion status.
    /// </summary>
    public abstract void prepareInterstitialAd(string mediationPlacementId, float timeout, Action<BRAROTIAAdvertiserCompletionStatus> completionAction);

    public abstract bool isReadyToDisplayInterstitial(string mediationPlacementId);

    public abstract void displayInterstitial(string mediationPlacementId, FenroVioAds.IntersitialClosed intersitialClosedDelegate = null, FenroVioAds.IntersitialDisplayed intersitialDisplayedDelegate = null);

    public abstract void displayRewardVideoAd(string mediationPlacementId, float timeout, FenroVioAds.RewardAdFinishedWithSuccessDelegate successDelegate, FenroVioAds.RewardAdFinishedWithFailureDelegate failureDelegate, FenroVioAds.RewardAdStartDelegate startDelegate, Action<BRAROTIAAdvertiserCompletionStatus> completionAction);

    /// <summary>
    /// Base mapping sends an empty mediation id for every placement; overriding it makes all
    /// helpers below report the network's own placement id.
    /// </summary>
    public virtual string mediationPlacementIdForPlacementId(string placementId)
    {
        return string.Empty;
    }

    #region Event senders

    public void SendAdRequestedEvent(string placementId)
    {
        eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Requested, placementId, mediationPlacementIdForPlacementId(placementId));
    }

    /// <summary>
    /// Sends one Type_Ad_Filled event whose value is placementId plus a status-specific constant.
    /// For example, timeout sends placementId + Value_Ad_Filled_Timeout. A status outside the five
    /// listed cases sends nothing.
    /// </summary>
    public void SendAdFilledEvent(string placementId, PlacementFillStatus status)
    {
        switch (status)
        {
            case PlacementFillStatus.success:
                {
                    eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Filled, placementId + ObdeRexConstants.Value_Ad_Filled_Success, mediationPlacementIdForPlacementId(placementId));
                }
                break;
            case PlacementFillStatus.forceSuccess:
                {
                    eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Filled, placementId + ObdeRexConstants.Value_Ad_Filled_Force_Succes, mediationPlacementIdForPlacementId(placementId));
                }
                break;
            case PlacementFillStatus.fail:
                {
                    eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Filled, placementId + ObdeRexConstants.Value_Ad_Filled_Fail, mediationPlacementIdForPlacementId(placementId));
                }
                break;
            case PlacementFillStatus.timeout:
                {
                    eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Filled, placementId + ObdeRexConstants.Value_Ad_Filled_Timeout, mediationPlacementIdForPlacementId(placementId));
                }
                break;
            case PlacementFillStatus.succesAfterTimeout:
                {
                    eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Filled, placementId + ObdeRexConstants.Value_Ad_Filled_Success_After_Timeout, mediationPlacementIdForPlacementId(placementId));
                }
                break;
        }
    }

    public void SendAdDisplayedEvent(string placementId)
    {
        eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Displayed, placementId, mediationPlacementIdForPlacementId(placementId));
    }

    public void SendAdDisplayedFromEventEvent(string placementId)
    {
        eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Displayed_From_Event, placementId, mediationPlacementIdForPlacementId(placementId));
    }

    public void SendAdDisplayedFromEventCompletedEvent(string placementId)
    {
        eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Displayed_From_Event_completed, placementId, mediationPlacementIdForPlacementId(placementId));
    }

    public void SendAdStartedEvent(string placementId)
    {
        eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Started_Event, placementId, mediationPlacementIdForPlacementId(placementId));
    }

    public void SendAdNotRequestedTimeoutEvent(string placementId)
    {
        eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Not_Requested_Timeout, placementId, mediationPlacementIdForPlacementId(placementId));
    }

    /// <summary>
    /// Skips the placement lookup and sends the given mediation placement id in both the placement
    /// and mediation slots.
    /// </summary>
    public void SendAdNotRequestedUnknownAdvertiserPlacementEvent(string mediationPlacementId)
    {
        eventDelegate.sendMediationEvent(advertiserId, ObdeRexConstants.Type_Ad_Not_Requested_Unknown_Advertiser_Placement, mediationPlacementId, mediationPlacementId);
    }

    #endregion
}
