using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Ltv;

namespace FenroVioAds
{
	/// <summary>
	/// Rewarded-video provider backed by Vungle. All configured placements are registered with the
	/// SDK at init.
	/// </summary>
	public class VungleAdsManager : MonoBehaviour, AdProvider {

		public event RewardAdFinishedWithSuccessDelegate rewardFinishedSuccessfullyEvent;
		public event RewardAdStartDelegate rewardAdStartEvent;
		public event RewardAdFinishedWithFailureDelegate rewardFinishedWithFailureEvent;

		private Dictionary<string, string> placementsDic = null;
		private string _currentPlacement;
		private bool _showRewardVideoOnceLoaded = false;
		private bool _rewardVideoCanceled = false;

		public void Initialize(string appID, Dictionary<string, string> placements) {
			// Copies the caller's map. Its values are the SDK placement ids handed to Vungle.init.
			placementsDic = new Dictionary<string, string>(placements);
			Vungle.init(appID, placementsDic.Values.ToArray()); // Setup IDs.

			// Add event handlers for Vungle.
			Vungle.adPlayableEvent += onAdPlayable;
			Vungle.onAdStartedEvent += onAdStarted;
			Vungle.onAdFinishedEvent += onAdFinished;
		}

		/// <summary>
		/// A pending request plays the current placement once that placement becomes playable,
		/// and only once.
		/// </summary>
		void onAdPlayable(string placement, bool playable)
		{
			// If ad played and video asked by user
			if (_showRewardVideoOnceLoaded && !_rewardVideoCanceled && playable && placement == placementsDic [_currentPlacement]) {
				_showRewardVideoOnceLoaded = false;
				Vungle.playAd(placement);
				if (rewardAdStartEvent != null) {
					rewardAdStartEvent.Invoke (_currentPlacement);
				}
			}
		}

		public void playRewardVideo(string placement) {
			// Vungle's Ad only accept reward type placement, doesn't accept interstitial placement
			// https://support.vungle.com/hc/en-us/articles/115008203723

			// If already loaded, play it
			// Else starts the loading process and play it asap
			_rewardVideoCanceled = false;
			_currentPlacement = placement;
			string vunglePlacement = placementsDic [placement];

			if (Vungle.isAdvertAvailable(vunglePlacement)) {
				Vungle.playAd(vunglePlacement);
				if (rewardAdStartEvent != null) {
					rewardAdStartEvent.Invoke (placement);
				}
			} else {
				// Set only on the load path. It stays set until an ad finishes, so further
				// playable events can start the ad again.
				_showRewardVideoOnceLoaded = true;
				Vungle.loadAd(vunglePlacement);
			}
		}

		private void onAdStarted(string placement) {
		}

		private void onAdFinished(string placement, AdFinishedEventArgs eventargs) {
			// Processed after the user closes the ad.   
			if (eventargs.IsCompletedView) {
				// Use this instead of deprecated method eventargs.WasCallToActionClicked()  

				if (rewardFinishedSuccessfullyEvent != null && !_rewardVideoCanceled) {
					rewardFinishedSuccessfullyEvent(_currentPlacement);
				}
			} else {
				if (rewardFinishedWithFailureEvent != null && !_rewardVideoCanceled) {
					rewardFinishedWithFailureEvent(_currentPlacement);
				}
			}
			// Resets per-show state after every finish, whether it succeeded or failed.
			_currentPlacement = null;
			_showRewardVideoOnceLoaded = false;
		}

		/// <summary>
		/// Forwards app pause and resume to the SDK.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus) {
				Vungle.onPause();
			}
			else {
				Vungle.onResume();
 			}
		}
		public void cancelRewardVideo()
		{
			_rewardVideoCanceled = true;
		}

		public string adServiceName()
		{
			return AdServiceName.VungleAdServiceName;

		}

	}
}
