/*
 * Plays AppLovin rewarded interstitials for the ad layer, mapping the game's placement names to
 * AppLovin placements and turning the SDK's string events into start, success and failure events.
 * When no ad is ready, playRewardVideo asks the SDK to load one and sets a flag so that the load
 * event replays the request. The cancel flag silences deferred shows and outcome events, and each
 * new playRewardVideo call clears it. A reward is reported only after the SDK says it was approved
 * and then that the ad was hidden, with _rewardVideoState carrying that outcome between the two
 * events. Initialize must run first, since the other methods read the placement map it builds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Ltv;

namespace FenroVioAds
{
	public class AppLovinAdManager : MonoBehaviour, AdProvider {

		public event RewardAdFinishedWithSuccessDelegate rewardFinishedSuccessfullyEvent;
		public event RewardAdStartDelegate rewardAdStartEvent;
		public event RewardAdFinishedWithFailureDelegate rewardFinishedWithFailureEvent;

		private Dictionary<string, string> placementsDic = null;
		private string _currentPlacement;
		private bool _showRewardVideoOnceLoaded = false;
		private bool _rewardVideoCanceled = false;

		/// <summary>
		/// -1 means no reward outcome yet for the current show, 0 means the SDK approved the reward,
		/// 1 that it refused it and the failure was reported.
		/// </summary>
		private int _rewardVideoState = -1;

		public void Initialize(string appLovinSdkKey, Dictionary<string, string> placements) {
			// Copies the map, so later changes to the caller's dictionary have no effect here.
			placementsDic = new Dictionary<string, string>(placements);
			AppLovin.SetSdkKey(appLovinSdkKey);
			AppLovin.SetUnityAdListener(name); // Set your SDK key and initialize the AppLovin SDK.
			AppLovin.InitializeSdk();
		}
					
		public void playRewardVideo(string placement)
		{
			_rewardVideoCanceled = false;
			_currentPlacement = placement;
			// Throws KeyNotFoundException for a placement missing from the map, after the cancel
			// flag and current placement have already been updated.
			string applovinPlacement = placementsDic [placement];

			if (AppLovin.IsIncentInterstitialReady ()) {
				// Clears any outcome left over from an earlier show before this one starts, and a
				// deferred show that this call completes.
				_rewardVideoState = -1;
				_showRewardVideoOnceLoaded = false;
				AppLovin.ShowRewardedInterstitial(applovinPlacement);
				if (rewardAdStartEvent != null) {
					rewardAdStartEvent (placement);
				}
			} else {
				_showRewardVideoOnceLoaded = true;
				AppLovin.LoadRewardedInterstitial();
			}
		}

		public void cancelLoadRewardVideo()
		{
			_showRewardVideoOnceLoaded = false;
		}

		public void onAppLovinEventReceived(string eventType) {
			// Events are matched by substring in this order, so a string holding several keywords
			// takes the first branch that matches.
			if (eventType.Contains ("LOADEDREWARDED")) {
				OnRewardVideoLoaded ();
			}
			else if (eventType.Contains ("LOADREWARDEDFAILED")) {
				OnRewardVideoFailedToLoad ();	
			}
			else if (eventType.Contains ("REWARDAPPROVED")) {
				_rewardVideoState = 0;
			}
			else if (eventType.Contains ("HIDDENREWARDED")) {
				// A hide with no approval and no refusal yet (state -1) counts as failure, while a
				// hide after an approval (state 0) reports success.
				if (_rewardVideoState == 0) {
					OnRewardVideoSuccess ();
				} else if (_rewardVideoState == -1) {
					OnRewardVideoFailed();
				}
			}
			else if (eventType.Contains ("REWARDOVERQUOTA") ||
				eventType.Contains ("REWARDREJECTED") ||
				eventType.Contains ("USERCLOSEDEARLY") ||
				eventType.Contains ("REWARDTIMEOUT")) {
				// The later hidden event reports nothing more.
				_rewardVideoState = 1;
				OnRewardVideoFailed ();
			}
		}

		void OnRewardVideoLoaded() {
			// Replays the request, which shows the ad if it is now ready or starts another load if
			// not.
			if (_showRewardVideoOnceLoaded && !_rewardVideoCanceled) {
				playRewardVideo (_currentPlacement);
			}
		}

		void OnRewardVideoFailedToLoad() {
			if (rewardFinishedWithFailureEvent != null && !_rewardVideoCanceled) {
				rewardFinishedWithFailureEvent (_currentPlacement);
			}
		}

		void OnRewardVideoFailed() {
			if (rewardFinishedWithFailureEvent != null && !_rewardVideoCanceled) {
				rewardFinishedWithFailureEvent (_currentPlacement);
			}
		}

		void OnRewardVideoSuccess() {			
			if (rewardFinishedSuccessfullyEvent != null && !_rewardVideoCanceled) {
				_rewardVideoState = -1;
				rewardFinishedSuccessfullyEvent(_currentPlacement);
			}
		}

		public void cancelRewardVideo()
		{
			_rewardVideoCanceled = true;
		}

		public string adServiceName()
		{
			return AdServiceName.AppLovinAdServiceName;
		}
	}
}
