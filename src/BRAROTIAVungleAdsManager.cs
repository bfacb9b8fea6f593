/*
 * Wraps the Vungle SDK behind the shared advertiser interface, turning mediation placement ids
 * into Vungle placement ids and back through the table in FenroVioAds.AdsConstant.VunglePlacement.
 * Each Vungle placement has its own entry in several parallel dictionaries: loading state, kind, a
 * countdown of requests to skip, a back-off size and the pending completion action. A prepare or
 * display request starts Vungle.loadAd and a polling coroutine. The first of the SDK's playable
 * event or the poll to see the ad ready reports the fill. Otherwise the poll reports a timeout,
 * which doubles how many later requests are skipped. SDK start and finish events are then passed
 * to the delegates stored by the last display call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class BRAROTIAVungleAdsManager : BRAROTIAAdvertiserManager {
	
	// Loading states for vungle
	
	private enum VunglePlacementLoadingState {
		NotLoaded = 0, // not loaded anymore, need to call loadAd
		Loading = 1,   // start loading
		Loaded = 2,    // finished loading and present in files
		Timeout = 3    // timeout time exceeded #Don't display#
	}
	
	private enum VunglePlacementKind {
		Unknown = 0,		// Unknown kind of vungle placement not "loaded" yet
		Interstitial = 1,	// Vungle placement defined as interstitial
		RewardVideo = 2,	// Vungle placement defined as reward video
	}
	
	private FenroVioAds.IntersitialClosed currentIntersitialClosedDelegate;
	private FenroVioAds.IntersitialDisplayed currentIntersitialDisplayedDelegate;
	private FenroVioAds.RewardAdFinishedWithSuccessDelegate currentRewardVideoSuccessDelegate;
	private FenroVioAds.RewardAdFinishedWithFailureDelegate currentRewardVideoFailureDelegate;
	private FenroVioAds.RewardAdStartDelegate currentRewardVideoStartDelegate;
	
	/// <summary>
	/// All of these maps are keyed by Vungle placement id and filled only in initialize, so every
	/// id used with their indexers must have been passed to initialize first, or the lookup throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<string, VunglePlacementLoadingState> vunglePlacementsLoadingStates = new Dictionary<string, VunglePlacementLoadingState>();
	private Dictionary<string, Coroutine> vunglePlacementsloadingRoutines = new Dictionary<string, Coroutine>();
	private Dictionary<string, VunglePlacementKind> vunglePlacementsKinds = new Dictionary<string, VunglePlacementKind>();
	
	/// <summary>
	/// Countdown of requests for this placement: each prepare or display call that is not answered
	/// directly decrements it, and only a call that brings it to zero or below starts a real load;
	/// 1 means the next request loads.
	/// </summary>
	private Dictionary<string, int> vunglePlacementsWaitingDisplay = new Dictionary<string, int>();
	
	// Each time the timeout, next time the application will have to wait x2 time before check for an Ad, it's multiply by 2 every time
	private Dictionary<string, int> vunglePlacementsWaitingToAdd = new Dictionary<string, int>();
	
	private int vunglePlacementDefaultWaitingToAdd = 1; 	// this is the time to wait 2^X default, X = 1
	
	// Action
	private Dictionary<string, System.Action<BRAROTIAAdvertiserCompletionStatus>> vunglePlacementsCompletionActions = new
		Dictionary<string, System.Action<BRAROTIAAdvertiserCompletionStatus>>();
	
	// Init
	
	void Awake() {
		advertiserId = ObdeRexConstants.Advertiser_Vungle;
	}
	
	public override void initialize(string appId, string[] placements) {
		foreach (string placement in placements)
		{
			// Starting values: not loaded, kind unknown until the first request sets it, and a
			// countdown of 1, so the very first request goes straight to loading.
			vunglePlacementsLoadingStates[placement] = VunglePlacementLoadingState.NotLoaded;
			vunglePlacementsloadingRoutines[placement] = null;
			vunglePlacementsKinds[placement] = VunglePlacementKind.Unknown;
			vunglePlacementsWaitingDisplay[placement] = 1;
			vunglePlacementsWaitingToAdd[placement] = vunglePlacementDefaultWaitingToAdd;
			vunglePlacementsCompletionActions[placement] = null;
		}
		
		// Each call to initialize attaches these handlers again, so calling it twice would deliver
		// every SDK event to each handler twice.
		Vungle.adPlayableEvent += VungleAdPlayableEvent;
		Vungle.onAdStartedEvent += VungleOnAdStartedEvent;
		Vungle.onAdFinishedEvent += VungleOnAdFinishedEvent;
		Vungle.init(appId, placements);
	}
	
	// Callback
	
	private void VungleAdPlayableEvent(string vunglePlacementId, bool isReady) {
		VunglePlacementLoadingState placementLoadingState = vunglePlacementsLoadingStates[vunglePlacementId];

		// Only a placement that is loading or has timed out reacts; in the Loaded or NotLoaded
		// state the event is ignored. This keeps a fill from being reported twice once the polling
		// coroutine has already taken it with forceSuccess.
		if(placementLoadingState == VunglePlacementLoadingState.Loading ||
			placementLoadingState == VunglePlacementLoadingState.Timeout) {
			// A not-ready signal after the timeout changes nothing: the caller already got fail.
			if (!isReady && placementLoadingState == VunglePlacementLoadingState.Timeout) return;
			PlacementFillStatus status = PlacementFillStatus.fail;
			if(isReady == true) {
				// Ready while loading gives success; ready after the timeout already returned fail
				// gives succesAfterTimeout, which marks the ad Loaded without calling the
				// completion action a second time.
				status = placementLoadingState == VunglePlacementLoadingState.Timeout ? PlacementFillStatus.succesAfterTimeout : PlacementFillStatus.success;
			}
			// A placement whose kind is still Unknown has never been requested, so no handler runs
			// for it.
			switch(vunglePlacementsKinds[vunglePlacementId]) {
				case VunglePlacementKind.Interstitial:
					onInterstitialPlacementLoadingFinish(vunglePlacementId, status);
					break;

				case VunglePlacementKind.RewardVideo:
					onRewardVideoPlacementLoadingFinish(vunglePlacementId, status);
					break;
			}
		}
	}
	
	private void VungleOnAdStartedEvent(string vunglePlacementId) {
		SendAdStartedEvent(vunglePlacementId);
		
		// The delegates get the mediation placement id, found by a reverse lookup in the placement
		// table, not the Vungle id.
		switch (vunglePlacementsKinds[vunglePlacementId]) {

			case VunglePlacementKind.Interstitial:
				if (currentIntersitialDisplayedDelegate != null) {
					currentIntersitialDisplayedDelegate(mediationPlacementIdForPlacementId(vunglePlacementId));
				}
				break;

			case VunglePlacementKind.RewardVideo:
				if (currentRewardVideoStartDelegate != null) {
					currentRewardVideoStartDelegate(mediationPlacementIdForPlacementId(vunglePlacementId));
				}
				break;
		}
	}
	
	private void VungleOnAdFinishedEvent(string vunglePlacementId, AdFinishedEventArgs args) {
		SendAdDisplayedFromEventEvent(vunglePlacementId);
		
		// A completed view sends an extra analytics event and, for reward videos, decides between
		// the success and failure delegates below.
		if(args.IsCompletedView) {
			SendAdDisplayedFromEventCompletedEvent(vunglePlacementId);
		}

		switch (vunglePlacementsKinds[vunglePlacementId]) {

			case VunglePlacementKind.Interstitial:
				if (currentIntersitialClosedDelegate != null) {
					currentIntersitialClosedDelegate(mediationPlacementIdForPlacementId(vunglePlacementId));
				}
				break;

			case VunglePlacementKind.RewardVideo:
				if (args.IsCompletedView) {
					if (currentRewardVideoSuccessDelegate != null) {
						currentRewardVideoSuccessDelegate(mediationPlacementIdForPlacementId(vunglePlacementId));
					}
				} else {
					if (currentRewardVideoFailureDelegate != null) {
						currentRewardVideoFailureDelegate(mediationPlacementIdForPlacementId(vunglePlacementId));
					}
				}
				// Only reward videos are reset here, once the ad finishes; interstitials were
				// already set to NotLoaded when displayInterstitial played them.
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.NotLoaded;
				break;
		}
	}
	
	// Interstitial
	public override void prepareInterstitialAd(string mediationPlacementId, float timeout, System.Action<BRAROTIAAdvertiserCompletionStatus> completionAction) {
		// A null result means the mediation id has no Vungle placement in the table.
		string vunglePlacementId = vunglePlacementForMopubPlacementId(mediationPlacementId);
		if (vunglePlacementId == null) {		// we do not support that Mopub placement ID
			SendAdNotRequestedUnknownAdvertiserPlacementEvent(mediationPlacementId);
			completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
			return;
		}

		// A request during a load only gets the loading status. The completion action stored by
		// the request that started the load is kept, so only that caller later receives the final
		// status.
		if (vunglePlacementsLoadingStates[vunglePlacementId] == VunglePlacementLoadingState.Loading) { 		// we're already loading
			completionAction(BRAROTIAAdvertiserCompletionStatus.loading);
		} else if (vunglePlacementsLoadingStates[vunglePlacementId] == VunglePlacementLoadingState.Loaded && Vungle.isAdvertAvailable(vunglePlacementId)) { // we're ready
			completionAction(BRAROTIAAdvertiserCompletionStatus.success);
		} else {												// reload, or load if not done 
			// check if we're in timeout
			vunglePlacementsWaitingDisplay[vunglePlacementId]--;
			// Example after one timeout: the countdown was set to 2, so this request leaves 1 and
			// is answered waiting, and the next leaves 0 and loads. After a second timeout it is
			// 4, so three requests are skipped before a load.
			if (vunglePlacementsWaitingDisplay[vunglePlacementId] > 0) {
				SendAdNotRequestedTimeoutEvent(vunglePlacementId);					// no request because in a timeout phase
				completionAction(BRAROTIAAdvertiserCompletionStatus.waiting);
			} else {
				vunglePlacementsKinds[vunglePlacementId] = VunglePlacementKind.Interstitial;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Loading;
				// The polling coroutine must start before loadAd, so that a playable event
				// arriving later still finds the state Loading.
				vunglePlacementsloadingRoutines[vunglePlacementId] = StartCoroutine(interstitialTimeoutCheckRoutine(vunglePlacementId, timeout)); // wait for timeout
				vunglePlacementsCompletionActions[vunglePlacementId] = completionAction;
				Vungle.loadAd(vunglePlacementId);
				SendAdRequestedEvent(vunglePlacementId);
			}
		}
	}

	public override bool isReadyToDisplayInterstitial(string mediationPlacementId) {
		string vunglePlacementId = vunglePlacementForMopubPlacementId(mediationPlacementId);
		if (vunglePlacementId == null) {
			return false;
		}
		// Readiness comes straight from the SDK, not from the local loading state.
		return Vungle.isAdvertAvailable(vunglePlacementId);
	}

	public override void displayInterstitial(string mediationPlacementId, FenroVioAds.IntersitialClosed intersitialClosedDelegate = null, FenroVioAds.IntersitialDisplayed intersitialDisplayedDelegate = null) {

		string vunglePlacementId = vunglePlacementForMopubPlacementId(mediationPlacementId);
		if (vunglePlacementId == null) return;

		if (this.isReadyToDisplayInterstitial (mediationPlacementId)) {
			currentIntersitialClosedDelegate = intersitialClosedDelegate;
			currentIntersitialDisplayedDelegate = intersitialDisplayedDelegate;
			Vungle.playAd(vunglePlacementId);
			// Playing uses up the ad, so the state goes back to NotLoaded and the next prepare
			// starts a new load.
			vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.NotLoaded;
			SendAdDisplayedEvent(vunglePlacementId);
		} else if (vunglePlacementsLoadingStates[vunglePlacementId] == VunglePlacementLoadingState.Loaded) { 	// ad not available anymore, maybe stopped
			vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.NotLoaded;
		}

	}
	
	// RewardVideo

	public override void displayRewardVideoAd(string mediationPlacementId, float timeout, FenroVioAds.RewardAdFinishedWithSuccessDelegate successDelegate, FenroVioAds.RewardAdFinishedWithFailureDelegate failureDelegate, FenroVioAds.RewardAdStartDelegate startDelegate, System.Action<BRAROTIAAdvertiserCompletionStatus> completionAction) {
		string vunglePlacementId = vunglePlacementForMopubPlacementId(mediationPlacementId);
		if (vunglePlacementId == null) {		// we do not support that Mopub placement ID
			SendAdNotRequestedUnknownAdvertiserPlacementEvent(mediationPlacementId);
			completionAction(BRAROTIAAdvertiserCompletionStatus.fail);
			return;
		}

		// Unlike interstitials there is no shortcut for an ad already loaded: every request not
		// blocked by a running load goes through the countdown and loads, and a successful fill
		// plays the ad at once.
		if (vunglePlacementsLoadingStates[vunglePlacementId] == VunglePlacementLoadingState.Loading) { 		// we're already loading
			completionAction(BRAROTIAAdvertiserCompletionStatus.loading);
		} else {												// reload, or load if not done
			// check if we're in timeout
			vunglePlacementsWaitingDisplay[vunglePlacementId]--;
			if (vunglePlacementsWaitingDisplay[vunglePlacementId] > 0) {
				SendAdNotRequestedTimeoutEvent(vunglePlacementId);					// no request because in a timeout phase
				completionAction(BRAROTIAAdvertiserCompletionStatus.waiting);
			} else {
				vunglePlacementsKinds[vunglePlacementId] = VunglePlacementKind.RewardVideo;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Loading;
				// The reward delegates are replaced only when a new load starts, so calls answered
				// loading or waiting leave the earlier delegates in place.
				currentRewardVideoSuccessDelegate = successDelegate;
				currentRewardVideoFailureDelegate = failureDelegate;
				currentRewardVideoStartDelegate = startDelegate;
				vunglePlacementsloadingRoutines[vunglePlacementId] = StartCoroutine(rewardVideoTimeoutCheckRoutine(vunglePlacementId, timeout));  // wait for timeout
				vunglePlacementsCompletionActions[vunglePlacementId] = completionAction;
				Vungle.loadAd(vunglePlacementId);
				SendAdRequestedEvent(vunglePlacementId);
			}
		}

	}

	// Vungle-Mopub placement ids convertor

	public string vunglePlacementForMopubPlacementId(string placementId) {
		string vunglePlacementId;
		// TryGetValue leaves the out variable null when the key is missing, and callers treat that
		// null as an unsupported placement.
		if (FenroVioAds.AdsConstant.VunglePlacement.TryGetValue(placementId, out vunglePlacementId)) {
			return vunglePlacementId;
		}
		return null;
	}

	public override string mediationPlacementIdForPlacementId(string placementId) {
		// Linear scan over the table for the first entry whose value is this Vungle id. First
		// throws InvalidOperationException when no entry matches, so every Vungle id reaching the
		// SDK events must appear as a value.
		return FenroVioAds.AdsConstant.VunglePlacement.First(x => x.Value.Equals(placementId)).Key;;
	}
	
	// Manage placement loading callback depending the state 
	private void onInterstitialPlacementLoadingFinish(string vunglePlacementId, PlacementFillStatus status) {
		SendAdFilledEvent(vunglePlacementId, status);
		
		switch(status) {
			// The caller was already told fail when the timeout fired, so this late fill only
			// resets the back-off and marks the ad Loaded, with no completion call.
			case PlacementFillStatus.succesAfterTimeout:
				vunglePlacementsWaitingDisplay[vunglePlacementId] = 1;
				vunglePlacementsWaitingToAdd[vunglePlacementId] = vunglePlacementDefaultWaitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Loaded;
				break;

			case PlacementFillStatus.success:
			case PlacementFillStatus.forceSuccess:
				vunglePlacementsWaitingDisplay[vunglePlacementId] = 1;
				vunglePlacementsWaitingToAdd[vunglePlacementId] = vunglePlacementDefaultWaitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Loaded;
				// The completion action is the one stored by the request that started this load.
				vunglePlacementsCompletionActions[vunglePlacementId](BRAROTIAAdvertiserCompletionStatus.success);
				break;

			case PlacementFillStatus.fail:
				vunglePlacementsWaitingDisplay[vunglePlacementId] = 1;
				vunglePlacementsWaitingToAdd[vunglePlacementId] = vunglePlacementDefaultWaitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.NotLoaded;
				vunglePlacementsCompletionActions[vunglePlacementId](BRAROTIAAdvertiserCompletionStatus.fail);
				break;

			case PlacementFillStatus.timeout:
				// Back-off doubling: with the default of 1, the first timeout makes both values 2,
				// the second 4, then 8, so after n timeouts in a row 2^n - 1 requests are answered
				// waiting. Any later success or fail resets both values to 1.
				int waitingToAdd = 2 * vunglePlacementsWaitingToAdd[vunglePlacementId];
				vunglePlacementsWaitingToAdd[vunglePlacementId] = waitingToAdd;
				vunglePlacementsWaitingDisplay[vunglePlacementId] = waitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Timeout;
				vunglePlacementsCompletionActions[vunglePlacementId](BRAROTIAAdvertiserCompletionStatus.fail);
				break;
		}
	}
	
	private void onRewardVideoPlacementLoadingFinish(string vunglePlacementId, PlacementFillStatus status) {
		SendAdFilledEvent(vunglePlacementId, status);
		
		switch(status) {
			case PlacementFillStatus.succesAfterTimeout:
				vunglePlacementsWaitingDisplay[vunglePlacementId] = 1;
				vunglePlacementsWaitingToAdd[vunglePlacementId] = vunglePlacementDefaultWaitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Loaded;
				break;

			case PlacementFillStatus.success:
			case PlacementFillStatus.forceSuccess:
				vunglePlacementsWaitingDisplay[vunglePlacementId] = 1;
				vunglePlacementsWaitingToAdd[vunglePlacementId] = vunglePlacementDefaultWaitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Loaded;
				// For a reward video a successful fill starts playback directly, before success is
				// reported to the caller.
				Vungle.playAd(vunglePlacementId);
				SendAdDisplayedEvent(vunglePlacementId);
				vunglePlacementsCompletionActions[vunglePlacementId](BRAROTIAAdvertiserCompletionStatus.success);
				break;

			case PlacementFillStatus.fail:
				vunglePlacementsWaitingDisplay[vunglePlacementId] = 1;
				vunglePlacementsWaitingToAdd[vunglePlacementId] = vunglePlacementDefaultWaitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.NotLoaded;
				vunglePlacementsCompletionActions[vunglePlacementId](BRAROTIAAdvertiserCompletionStatus.fail);
				break;

			case PlacementFillStatus.timeout:
				int waitingToAdd = 2 * vunglePlacementsWaitingToAdd[vunglePlacementId];
				vunglePlacementsWaitingToAdd[vunglePlacementId] = waitingToAdd;
				vunglePlacementsWaitingDisplay[vunglePlacementId] = waitingToAdd;
				vunglePlacementsLoadingStates[vunglePlacementId] = VunglePlacementLoadingState.Timeout;
				vunglePlacementsCompletionActions[vunglePlacementId](BRAROTIAAdvertiserCompletionStatus.fail);
				break;
		}
	}
	
	// Manage placement loading timeout

	IEnumerator interstitialTimeoutCheckRoutine(string vunglePlacementId, float timeout) {
		// The nested enumerator runs as part of this coroutine, so the line after it runs only
		// once polling has ended.
		yield return timeoutLoadingCheckRoutine(vunglePlacementId, timeout, () => {
			onInterstitialPlacementLoadingFinish(vunglePlacementId, PlacementFillStatus.timeout);
		});
		// The routine entry is cleared once the check ends, whatever the outcome.
		vunglePlacementsloadingRoutines[vunglePlacementId] = null;
	}
	
	IEnumerator rewardVideoTimeoutCheckRoutine(string vunglePlacementId, float timeout) {
		yield return timeoutLoadingCheckRoutine(vunglePlacementId, timeout, () => {
			onRewardVideoPlacementLoadingFinish(vunglePlacementId, PlacementFillStatus.timeout);
		});
		vunglePlacementsloadingRoutines[vunglePlacementId] = null;
	}
	
	IEnumerator timeoutLoadingCheckRoutine(string vunglePlacementId, float timeout, System.Action timeoutAction) {
		float timer = 0.0f;
		// Worked timing for timeout 3: after the first one-second wait, availability is checked at
		// timer 0, 1, 2 and 3. Timer then reaches 4, the loop ends, and the timeout fires about
		// five seconds after the load started. Timeout 0 fires after about two seconds.
		float wait = 1.0f;
		bool loadingFinishWithSuccess = false;
		yield return new WaitForSeconds(wait);
		// The loop also stops as soon as the playable event moves the state out of Loading, and
		// then the final check does nothing.
		while (timer <= timeout && vunglePlacementsLoadingStates[vunglePlacementId] == VunglePlacementLoadingState.Loading) {
			// Polling the SDK covers the case where the ad becomes available before, or without, a
			// playable event reaching this class.
			if (Vungle.isAdvertAvailable(vunglePlacementId)) {
				// The handler of the placement's kind takes the fill, so a reward video is played.
				if (vunglePlacementsKinds[vunglePlacementId] == VunglePlacementKind.RewardVideo) onRewardVideoPlacementLoadingFinish(vunglePlacementId, PlacementFillStatus.forceSuccess);
				else onInterstitialPlacementLoadingFinish(vunglePlacementId, PlacementFillStatus.forceSuccess);
				loadingFinishWithSuccess = true;
				break;
			} else {
				timer += wait;
				yield return new WaitForSeconds(wait);
			}
		}
		// check if we're still loading
		if (timer >= timeout && vunglePlacementsLoadingStates[vunglePlacementId] == VunglePlacementLoadingState.Loading && !loadingFinishWithSuccess) {
			timeoutAction();
		}
	}
}
