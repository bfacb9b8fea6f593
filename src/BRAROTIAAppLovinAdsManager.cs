/*
 * Drives AppLovin interstitial and rewarded ads for the mediation layer, turning SDK string events
 * and a polling coroutine into completion statuses, stats events and caller delegates. An
 * interstitial is prepared first and shown later through displayInterstitial, while a rewarded
 * video is loaded and shown in one call. Each ad kind keeps its own loading state, which the SDK
 * event handler, the timeout coroutine and the request methods all read and write. A load timeout
 * doubles a back-off count that makes later interstitial prepares answer waiting instead of
 * loading, and any fill or failure resets it.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using FenroVioAds;
using UnityEngine;

public class BRAROTIAAppLovinAdsManager : BRAROTIAAdvertiserManager
{
    #region AppLovin variables
    /// <summary>
    /// Timeout means the coroutine gave up and the caller already got fail, yet a late SDK load
    /// event is still accepted and recorded as success after timeout.
    /// </summary>
    enum AppLovinPlacementLoadingState
    {
        NotLoaded, Loading, Loaded, Timeout
    }

    /// <summary>
    /// prepareInterstitialAd trusts Loaded only while HasPreloadedInterstitial also returns true.
    /// </summary>
    AppLovinPlacementLoadingState interstitialLoadingState;
    /// <summary>
    /// Stored by prepareInterstitialAd and called by the fill handler for every outcome except a
    /// success that lands after a timeout.
    /// </summary>
    System.Action<BRAROTIAAdvertiserCompletionStatus> interstitialLoadingCompletionAction;
    Coroutine interstitialLoadingRoutine;
    /// <summary>
    /// Countdown of prepare calls: each call that finds no usable ad decrements it and starts a
    /// load only once it drops to zero or below. It starts at 1, so the first call loads at once.
    /// </summary>
    int interstitialWaitingDisplay;
    /// <summary>
    /// Size of the current back-off window; a timeout doubles it and copies it into
    /// interstitialWaitingDisplay. Example: 1 becomes 2 after one timeout, so the next prepare
    /// waits and the one after loads; a second timeout gives 4, so three prepares wait and then one
    /// loads.
    /// </summary>
    int interstitialWaitingToAdd;
    /// <summary>
    /// Tags stats events and delegate calls; it is set when a load starts and again when an ad is
    /// shown, so SDK events are attributed to the latest placement.
    /// </summary>
    string currentInterstitialPlacement = string.Empty;
    /// <summary>
    /// Replaced on each displayInterstitial call that actually shows an ad; either may be null,
    /// which the event handlers check.
    /// </summary>
    IntersitialClosed intersitialClosedDelegate;
    IntersitialDisplayed intersitialDisplayedDelegate;


    AppLovinPlacementLoadingState rewardedVideoLoadingState;
    System.Action<BRAROTIAAdvertiserCompletionStatus> rewardedVideoDisplayCompletionAction;
    int rewardVideoWaitingDisplay;
    int rewardVideoWaitingToAdd;
    string currentRewardedPlacement = string.Empty;
    Coroutine rewardedVideoLoadingRoutine;
    RewardAdFinishedWithSuccessDelegate rewardedSuccesDelegate;
    RewardAdFinishedWithFailureDelegate rewardedFailureDelegate;
    RewardAdStartDelegate rewardedStartDelegate;
    /// <summary>
    /// Reset on each rewarded request and set by the approval event; onRewardedVideoClosed reads it
    /// to decide whether to report failure.
    /// </summary>
    bool rewardedVideoApproved;


    /// <summary>
    /// SDK events arrive as strings and are matched with Contains, so these are markers searched
    /// for anywhere in the event text.
    /// </summary>
    static string interstitialLoadSuccessEvent = "LOADEDINTER";
    static string interstitialLoadFailEvent = "LOADINTERFAILED";
    static string interstitialDisplayedEvent = "DISPLAYEDINTER";
    static string interstitialClosedEvent = "HIDDENINTER";

    static string rewardedVideoLoadSuccessEvent = "LOADEDREWARDED";
    static string rewardedVideoLoadFailEvent = "LOADREWARDEDFAILED";
    static string rewardedVideoDisplayedEvent = "DISPLAYEDREWARDED";
    static string rewardedVideoClosedEvent = "HIDDENREWARDED";
    static string rewardedVideoApprovedEvent = "REWARDAPPROVED";

    /// <summary>
    /// Starting back-off window; every non-timeout fill restores waitingToAdd to this and the
    /// countdown to 1.
    /// </summary>
    int appLovinDefaultWaitingToAdd = 1;
    #endregion

    #region Monobehaviors and inheritance

    void Awake()
    {
        this.advertiserId = ObdeRexConstants.Advertiser_App_Lovin;
    }

    public override void initialize(string appId, string[] placements)
    {
        // The SDK key is set before the SDK is initialized, and the ad listener is registered by
        // this GameObject's name.
        AppLovin.SetSdkKey(appId);
        AppLovin.InitializeSdk();
        AppLovin.SetUnityAdListener(gameObject.name);

        // Both ad kinds start NotLoaded with a countdown of 1, so the first prepare decrements it
        // to 0 and loads right away.
        interstitialLoadingState = AppLovinPlacementLoadingState.NotLoaded;
        interstitialWaitingDisplay = 1;
        interstitialWaitingToAdd = appLovinDefaultWaitingToAdd;

        rewardedVideoLoadingState = AppLovinPlacementLoadingState.NotLoaded;
        rewardVideoWaitingDisplay = 1;
        rewardVideoWaitingToAdd = appLovinDefaultWaitingToAdd;
    }

    public override void prepareInterstitialAd(string mediationPlacementId, float timeout, System.Action<BRAROTIAAdvertiserCompletionStatus> completionAction)
    {
        string appLovinPlacement = applovinAdsPlacementForMediationPlacementId(mediationPlacementId);
        // An unmapped placement fails at once and is reported as an unknown advertiser placement,
        // with no SDK call.
        if (appLovinPlacement == null)
        {
            SendAdNotRequestedUnknownAdvertiserPlacementEvent(mediationPlacementId);
            completionAction(BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.fail);
            return;
        }


        // A load already in flight answers loading; this caller's completion action is not stored,
        // so only the caller that started the load hears the outcome.
        if (interstitialLoadingState == AppLovinPlacementLoadingState.Loading)
        {
            completionAction(BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.loading);
        }
        else if (interstitialLoadingState == AppLovinPlacementLoadingState.Loaded && AppLovin.HasPreloadedInterstitial())
        {
            // Reached only when the state is Loaded and the SDK still holds an ad; Loaded without
            // an SDK ad falls to the else branch and reloads.
            completionAction(BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.success);
        }
        else
        {
            // NotLoaded and Timeout both land here. The back-off countdown is spent first, and
            // while it stays above zero the call reports waiting and logs a not-requested event
            // without touching the SDK.
            interstitialWaitingDisplay--;
            if (interstitialWaitingDisplay > 0)
            {
                SendAdNotRequestedTimeoutEvent(appLovinPlacement);
                completionAction(BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.waiting);
                return;
            }

            // The state must be Loading before the coroutine starts, because its polling loop runs
            // only while that state holds; any earlier coroutine is stopped so that only one
            // polls.
            interstitialLoadingState = AppLovinPlacementLoadingState.Loading;
            if (interstitialLoadingRoutine != null) StopCoroutine(interstitialLoadingRoutine);
            interstitialLoadingRoutine = StartCoroutine(interstitialTimeoutCheckRoutine(timeout));
            interstitialLoadingCompletionAction = completionAction;
            currentInterstitialPlacement = appLovinPlacement;
            AppLovin.PreloadInterstitial();
            SendAdRequestedEvent(appLovinPlacement);
        }
    }

    public override bool isReadyToDisplayInterstitial(string mediationPlacementId)
    {
        string appLovinPlacement = applovinAdsPlacementForMediationPlacementId(mediationPlacementId);
        if (appLovinPlacement == null)
        {
            return false;
        }
        // Only the SDK's preloaded flag decides readiness, and the loading state is not consulted,
        // so an ad that loaded after a timeout still counts.
        return AppLovin.HasPreloadedInterstitial();
    }

    public override void displayInterstitial(string mediationPlacementId, IntersitialClosed intersitialClosedDelegate = null, IntersitialDisplayed intersitialDisplayedDelegate = null)
    {
        if (isReadyToDisplayInterstitial(mediationPlacementId))
        {
            string appLovinPlacement = applovinAdsPlacementForMediationPlacementId(mediationPlacementId);
            if (appLovinPlacement == null) return;

			// Delegates are stored only when an ad is actually shown, and they replace those of
			// the previous display.
			this.intersitialClosedDelegate = intersitialClosedDelegate;
            this.intersitialDisplayedDelegate = intersitialDisplayedDelegate;

            currentInterstitialPlacement = appLovinPlacement;
            AppLovin.ShowInterstitial(appLovinPlacement);
            // Reset right after showing, so the next prepare starts a fresh load instead of
            // reporting the consumed ad as ready.
            interstitialLoadingState = AppLovinPlacementLoadingState.NotLoaded;
            SendAdDisplayedEvent(appLovinPlacement);
        }
        else
        {
            // Not ready while the state is Loaded means the SDK no longer holds the ad; dropping
            // to NotLoaded lets the next prepare reload. Nothing is shown, and no delegate or
            // stats event fires.
            if (interstitialLoadingState == AppLovinPlacementLoadingState.Loaded) interstitialLoadingState = AppLovinPlacementLoadingState.NotLoaded;
        }
    }

    /// <summary>
    /// Loads and shows a rewarded video in one call: there is no prepare step, and the fill handler
    /// shows the ad as soon as the load succeeds within the timeout.
    /// </summary>
    public override void displayRewardVideoAd(string mediationPlacementId, float timeout, RewardAdFinishedWithSuccessDelegate successDelegate, RewardAdFinishedWithFailureDelegate failureDelegate, RewardAdStartDelegate startDelegate, System.Action<BRAROTIAAdvertiserCompletionStatus> completionAction)
    {
        string appLovinPlacement = applovinAdsPlacementForMediationPlacementId(mediationPlacementId);
        if (appLovinPlacement == null)
        {
            SendAdNotRequestedUnknownAdvertiserPlacementEvent(mediationPlacementId);
            completionAction(BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.fail);
            return;
        }

        // Each call starts a new load even if one is in flight, and it replaces the delegates,
        // approval flag and completion action of any earlier request.
        rewardedVideoLoadingState = AppLovinPlacementLoadingState.Loading;
        rewardedSuccesDelegate = successDelegate;
        rewardedFailureDelegate = failureDelegate;
        rewardedStartDelegate = startDelegate;
        rewardedVideoApproved = false;
        if (rewardedVideoLoadingRoutine != null) StopCoroutine(rewardedVideoLoadingRoutine);
        rewardedVideoLoadingRoutine = StartCoroutine(rewardVideoTimeoutCheckRoutine(timeout));
        rewardedVideoDisplayCompletionAction = completionAction;
        currentRewardedPlacement = appLovinPlacement;
        AppLovin.LoadRewardedInterstitial();
        SendAdRequestedEvent(appLovinPlacement);
    }

    #endregion

    #region AppLovin events handling 

    /// <summary>
    /// Handles the outcome of each interstitial load, fed by SDK events and the timeout coroutine.
    /// Each status is logged as a fill event, and every status except success after timeout also
    /// answers the stored caller.
    /// </summary>
    void onInterstitialPlacementLoadingFinish(PlacementFillStatus status)
    {
        SendAdFilledEvent(currentInterstitialPlacement, status);
        switch (status)
        {
            // The caller was already told fail at timeout, so the ad is only marked Loaded for a
            // later prepare or display to use.
            case PlacementFillStatus.succesAfterTimeout:
                interstitialWaitingDisplay = 1;
                interstitialWaitingToAdd = appLovinDefaultWaitingToAdd;
                interstitialLoadingState = AppLovinPlacementLoadingState.Loaded;
                break;
            case PlacementFillStatus.success:
            case PlacementFillStatus.forceSuccess:
                interstitialWaitingDisplay = 1;
                interstitialWaitingToAdd = appLovinDefaultWaitingToAdd;
                interstitialLoadingState = AppLovinPlacementLoadingState.Loaded;
                interstitialLoadingCompletionAction(BRAROTIAAdvertiserCompletionStatus.success);
                break;
            case PlacementFillStatus.fail:
                interstitialWaitingDisplay = 1;
                interstitialWaitingToAdd = appLovinDefaultWaitingToAdd;
                interstitialLoadingState = AppLovinPlacementLoadingState.NotLoaded;
                interstitialLoadingCompletionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementFillStatus.timeout:
                int nextAdd = 2 * interstitialWaitingToAdd;
                interstitialWaitingToAdd = nextAdd;
                interstitialWaitingDisplay = nextAdd;
                // Timeout rather than NotLoaded lets onAppLovinEventReceived still accept a late
                // load success for this request.
                interstitialLoadingState = AppLovinPlacementLoadingState.Timeout;
                interstitialLoadingCompletionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
        }
    }

    /// <summary>
    /// Follows the same outcome rules as the interstitial handler, except that a success within
    /// time shows the rewarded ad at once and then reports success.
    /// </summary>
    void onRewardVideoPlacementLoadingFinish(PlacementFillStatus status)
    {
        SendAdFilledEvent(currentRewardedPlacement, status);

        switch (status)
        {
            // A late success only marks the ad Loaded and nothing is shown, since the caller
            // already got fail.
            case PlacementFillStatus.succesAfterTimeout:
                rewardVideoWaitingDisplay = 1;
                rewardVideoWaitingToAdd = appLovinDefaultWaitingToAdd;
                rewardedVideoLoadingState = AppLovinPlacementLoadingState.Loaded;
                break;
            case PlacementFillStatus.success:
            case PlacementFillStatus.forceSuccess:
                rewardVideoWaitingDisplay = 1;
                rewardVideoWaitingToAdd = appLovinDefaultWaitingToAdd;

                rewardedVideoLoadingState = AppLovinPlacementLoadingState.Loaded;
                // The ad is shown before the completion action runs, so the caller hears success
                // after playback has been requested.
                AppLovin.ShowRewardedInterstitial();
                SendAdDisplayedEvent(currentRewardedPlacement);
                rewardedVideoDisplayCompletionAction(BRAROTIAAdvertiserCompletionStatus.success);
                break;
            case PlacementFillStatus.fail:
                rewardVideoWaitingDisplay = 1;
                rewardVideoWaitingToAdd = appLovinDefaultWaitingToAdd;

                rewardedVideoLoadingState = AppLovinPlacementLoadingState.NotLoaded;
                rewardedVideoDisplayCompletionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
            case PlacementFillStatus.timeout:
                int nextAdd = 2 * rewardVideoWaitingToAdd;
                rewardVideoWaitingToAdd = nextAdd;
                rewardVideoWaitingDisplay = nextAdd;
                rewardedVideoLoadingState = AppLovinPlacementLoadingState.Timeout;
                rewardedVideoDisplayCompletionAction(BRAROTIAAdvertiserCompletionStatus.fail);
                break;
        }
    }

    void onInterstitialDisplayed()
    {
        if (intersitialDisplayedDelegate != null) {
            intersitialDisplayedDelegate(currentInterstitialPlacement);
        }
        SendAdStartedEvent(currentInterstitialPlacement);
    }

    void onInterstitialClosed()
    {
        if (intersitialClosedDelegate != null)
        {
            intersitialClosedDelegate(currentInterstitialPlacement);
        }
        SendAdDisplayedFromEventEvent(currentInterstitialPlacement);
    }

    void onRewardedVideoDisplayed()
    {
        if (rewardedStartDelegate != null)
        {
            rewardedStartDelegate(currentRewardedPlacement);
        }
        SendAdStartedEvent(currentRewardedPlacement);
    }

    /// <summary>
    /// The failure delegate is skipped only if approval arrived in an earlier event; when one event
    /// string carries both markers, this close branch runs before onRewardedApproved.
    /// </summary>
    void onRewardedVideoClosed()
    {
        SendAdDisplayedFromEventEvent(currentRewardedPlacement);
        if (!rewardedVideoApproved && rewardedFailureDelegate != null)
        {
            rewardedFailureDelegate(currentRewardedPlacement);
        }
    }

    /// <summary>
    /// The reward is granted only on the approval event, not on close; a close without it is a
    /// failure.
    /// </summary>
    void onRewardedApproved()
    {
        rewardedVideoApproved = true;
        SendAdDisplayedFromEventCompletedEvent(currentRewardedPlacement);
        if (rewardedSuccesDelegate != null)
        {
            rewardedSuccesDelegate(currentRewardedPlacement);
        }
    }
    #endregion

    #region Advertiser mediation implementation
    public string applovinAdsPlacementForMediationPlacementId(string placementId)
    {
        // A placement missing from the map gives null, which the callers check.
        string appLovinPlacement;
        return AdsConstant.AppLovinPlacement.TryGetValue(placementId, out appLovinPlacement) ? appLovinPlacement : null;
    }

    public override string mediationPlacementIdForPlacementId(string placementId)
    {
        // Looks up in reverse, from an AppLovin placement to its mediation id. First throws
        // InvalidOperationException when no entry has that value, and with duplicate values it
        // returns the first one enumerated.
        return AdsConstant.AppLovinPlacement.First(x => x.Value.Equals(placementId)).Key;
    }

    #endregion

    #region App Lovin advertiser listener

    /// <summary>
    /// Routes one SDK event string. Load markers are consumed only while that ad kind is Loading or
    /// in Timeout, and consuming one returns early, so no later check runs for that string.
    /// Display, close and approval markers are each tested independently, so one string can trigger
    /// several handlers.
    /// </summary>
    void onAppLovinEventReceived(string ev)
    {
        if (interstitialLoadingState == AppLovinPlacementLoadingState.Loading || interstitialLoadingState == AppLovinPlacementLoadingState.Timeout)
        {
            if (ev.Contains(interstitialLoadFailEvent))
            {
                // After a timeout the caller already got fail, and the back-off stays.
                if (interstitialLoadingState == AppLovinPlacementLoadingState.Loading) onInterstitialPlacementLoadingFinish(PlacementFillStatus.fail);
                return;
            }
            else if (ev.Contains(interstitialLoadSuccessEvent))
            {
                // Loading yields success, which answers the caller; Timeout yields success after
                // timeout, which only marks the ad Loaded.
                onInterstitialPlacementLoadingFinish(interstitialLoadingState == AppLovinPlacementLoadingState.Loading ? PlacementFillStatus.success : PlacementFillStatus.succesAfterTimeout);
                return;
            }
        }
        if (ev.Contains(interstitialDisplayedEvent))
        {
            onInterstitialDisplayed();
        }
        if (ev.Contains(interstitialClosedEvent))
        {
            onInterstitialClosed();
        }
        // Rewarded load markers follow the same rules as the interstitial ones above.
        if (rewardedVideoLoadingState == AppLovinPlacementLoadingState.Loading || rewardedVideoLoadingState == AppLovinPlacementLoadingState.Timeout)
        {
            if (ev.Contains(rewardedVideoLoadFailEvent))
            {
                if (rewardedVideoLoadingState == AppLovinPlacementLoadingState.Loading) onRewardVideoPlacementLoadingFinish(PlacementFillStatus.fail);
                return;
            }
            else if (ev.Contains(rewardedVideoLoadSuccessEvent))
            {
                onRewardVideoPlacementLoadingFinish(rewardedVideoLoadingState == AppLovinPlacementLoadingState.Loading ? PlacementFillStatus.success : PlacementFillStatus.succesAfterTimeout);
                return;
            }
        }
        if (ev.Contains(rewardedVideoDisplayedEvent))
        {
            onRewardedVideoDisplayed();
        }
        if (ev.Contains(rewardedVideoClosedEvent))
        {
            onRewardedVideoClosed();
        }
        if (ev.Contains(rewardedVideoApprovedEvent))
        {
            onRewardedApproved();
        }
    }

    #endregion

    #region Coroutines
    /// <summary>
    /// Polls the SDK once a second after a first one-second delay, in case no load event arrives.
    /// Example with timeout 3: it checks at timer 0, 1, 2 and 3, timer reaches 4 after one more
    /// wait, and the load times out about five seconds after the start.
    /// </summary>
    IEnumerator interstitialTimeoutCheckRoutine(float timeout)
    {
        float timer = 0;
        float wait = 1f;
        bool loadingFinishWithSuccess = false;
        yield return new WaitForSeconds(wait);
        // The loop also ends as soon as an SDK event moves the state away from Loading, and the
        // check below then skips the timeout.
        while (timer <= timeout && interstitialLoadingState == AppLovinPlacementLoadingState.Loading)
        {
            if (AppLovin.HasPreloadedInterstitial())
            {
                onInterstitialPlacementLoadingFinish(PlacementFillStatus.forceSuccess);
                loadingFinishWithSuccess = true;
                break;
            }
            else
            {
                timer += wait;
                yield return new WaitForSeconds(wait);
            }
        }
        // Timeout is reported only if neither an SDK event nor a forced success has resolved the
        // load first.
        if (timer >= timeout && interstitialLoadingState == AppLovinPlacementLoadingState.Loading && !loadingFinishWithSuccess)
        {
            onInterstitialPlacementLoadingFinish(PlacementFillStatus.timeout);
        }
        // Cleared so that a later request does not try to stop a coroutine that has already
        // finished.
        interstitialLoadingRoutine = null;
    }

    /// <summary>
    /// Uses the same polling and timeout arithmetic as the interstitial routine, but readiness
    /// comes from IsIncentInterstitialReady.
    /// </summary>
    IEnumerator rewardVideoTimeoutCheckRoutine(float timeout)
    {
        float timer = 0;
        float wait = 1f;
        bool loadingFinishWithSuccess = false;
        yield return new WaitForSeconds(wait);

        while (timer <= timeout && rewardedVideoLoadingState == AppLovinPlacementLoadingState.Loading)
        {
            if (AppLovin.IsIncentInterstitialReady())
            {
                onRewardVideoPlacementLoadingFinish(PlacementFillStatus.forceSuccess);
                loadingFinishWithSuccess = true;
                break;
            }
            else
            {
                timer += wait;
                yield return new WaitForSeconds(wait);
            }
        }
        if (timer >= timeout && rewardedVideoLoadingState == AppLovinPlacementLoadingState.Loading && !loadingFinishWithSuccess)
        {
            onRewardVideoPlacementLoadingFinish(PlacementFillStatus.timeout);
        }
        rewardedVideoLoadingRoutine = null;
    }
    #endregion
}
