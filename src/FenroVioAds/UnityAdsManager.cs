/*
 * Plays Unity Ads placements for the ad layer: playRewardVideo maps the game's placement name to a
 * Unity Ads placement id, shows it if ready and reports failure at once if not, with no loading or
 * retry. The outcome arrives later through HandleShowResult, which reports it for the placement
 * stored at show time.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using Ltv;

namespace FenroVioAds
{
	public class UnityAdsManager : MonoBehaviour, AdProvider
	{

		public event RewardAdFinishedWithSuccessDelegate rewardFinishedSuccessfullyEvent;
		public event RewardAdStartDelegate rewardAdStartEvent;
		public event RewardAdFinishedWithFailureDelegate rewardFinishedWithFailureEvent;

		private Dictionary<string, string> dicPlacements = null;
		private string _currentPlacement;

		public void Initialize(Dictionary<string, string> placements)
		{
			// Keeps the caller's dictionary itself, so later changes to it are seen here.
			dicPlacements = placements;
		}
			
		public void playRewardVideo(string placement)
		{
			_currentPlacement = placement;
			string placementID = dicPlacements [placement];

			if (Advertisement.IsReady (placementID)) {
				ShowOptions options = new ShowOptions();
				options.resultCallback = HandleShowResult;

				Advertisement.Show(placementID, options);
				if (rewardAdStartEvent != null) {
					rewardAdStartEvent.Invoke (placement);
				}
			} else {
				if (rewardFinishedWithFailureEvent != null) {
					rewardFinishedWithFailureEvent (_currentPlacement);
				}
			}
		}


		void HandleShowResult(ShowResult result)
		{
			// Finished is the only result treated as success; Skipped and Failed both report
			// failure.
			switch (result)
			{
			case ShowResult.Finished:
				rewardFinishedSuccessfullyEvent(_currentPlacement);
				break;
			case ShowResult.Skipped:
				rewardFinishedWithFailureEvent(_currentPlacement);
				break;
			case ShowResult.Failed:
				rewardFinishedWithFailureEvent(_currentPlacement);
				break;
			}
		}


		/// <summary>
		/// Does nothing, so a canceled video still reports its result.
		/// </summary>
		public void cancelRewardVideo()
		{
		}

		public string adServiceName()
		{
			return AdServiceName.UnityAdsAdServiceName;
		}
	}
}
