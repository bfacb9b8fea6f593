/*
 * Handlers for in-game UI buttons, most of which forward to GameController.Instance. GoBackHome
 * leaves for the home scene and marks the level area as seen. ShareScore captures a screenshot and
 * shares it with a localized message chosen by universe and outcome.
 */
using FendaVex.Hoverboard;
using User;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FendaVex
{
	public class IngameButtonController : MonoBehaviour
	{
		public BRAROTIAScreenRecorder screenRecorder;
		const string ItunesLink		 = "http://itunes.apple.com/app/idYOUR_IOS_APP_ID";
		const string GooglePlayLink = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID";
		const string gameLink = "\niOS : " + ItunesLink + "\nAndroid : "+ GooglePlayLink;

		/// <summary>
		/// Field initializers run when the component is created, so these translated strings are
		/// fixed at that moment, with store links appended.
		/// </summary>
		private string HashtagUniverse1 			= "universe_classical_hashtag".translate();
		private string _hashtagUniverse2            = "universe_space_opera_hashtag".translate();
		private string _hashtagUniverse3 = "universe_nebulane_hashtag".translate();
		private string BaseShareMessage = "base_share_message".translate()+"\niOS : " + ItunesLink + "\nAndroid : "+ GooglePlayLink;
		private string BaseShareWinUniverseMessage ="base_share_win_universe_message".translate()+"\niOS : " + ItunesLink + "\nAndroid : "+ GooglePlayLink;
		private string BaseShareWinGameMessage ="base_share_win_game_message".translate()+"\niOS : " + ItunesLink + "\nAndroid : "+ GooglePlayLink;


		public GameObject loadingScreen;

		public void ClickedStart()
		{
			GameController.Instance.OnStartClicked();
		}

		public void OnStartWithSnailModeClicked()
		{
			GameController.Instance.OnStartWithSnailMode();
		}

		public void OnOpenSkinChooserClicked()
		{
			GameController.Instance.ShowSkinChooser();
		}

		public void OnCloseSkinChooserClicked()
		{
			GameController.Instance.HideSkinChooser();
		}

		public void UseSkip()
		{
			GameController.Instance.OnSkipUsed();
		}

		public void OnSnailBonusVideoRewardClicked()
		{
			// With no network the reward flow is not started; a popup is shown instead.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				NoInternetConnectionPopUp.Show();
				return;
			}
			GameController.Instance.OnSnailBonusVideoRewardClicked();
		}

		public void GoBackHome()
		{
			MusicController.GetInstance().Stop();
			loadingScreen.SetActive(true);
			// Music is stopped and the loading screen shown before the async load starts. Saving
			// the level area as seen makes HasToDisplayNewForArea return false for levels from
			// then on.
			SceneManager.LoadSceneAsync(GameSceneConstants.HomeSceneName);
			ApplicationGraph.GetGameSceneBundle().ResetData();
			ApplicationGraph.GetInGameCollectibleController().UniverseUnlockInGameStorage.SaveHasAccessNewArea(UniverseUnlockInGameStorage.NewAreaLevelKey);
		}

		public void InviteFriends()
		{
			GameController.Instance.InviteFriends();
		}

		public void Leaderboard()
		{
			GameController.Instance.ShowLeaderboard();
		}

		public void ShareScore()
		{
			// The callback receives the path of the saved screenshot and does all of the sharing.
			screenRecorder.SaveScreenshot(filePath =>
			{
				string hashtag;
				var currentUniverseId = ApplicationGraph.GetUniverseManager().GetCurrentUniverseId();
				if(currentUniverseId == GameModels.ClassicalMusicUniverse.Id)
				{
					hashtag = HashtagUniverse1;
				}
				else if(currentUniverseId == "COSMOS_UNIVERSE")
				{
					hashtag = _hashtagUniverse2;
				}
				else if(currentUniverseId == "NEBULANE_UNIVERSE")
				{
					hashtag = _hashtagUniverse3;
				}
				else
				{
					// An unrecognized universe id throws inside the callback, so nothing is
					// shared.
					throw new System.ArgumentException("Unknown universe id "+ currentUniverseId);
				}

				// The result is 0 only when the truncated LastScore is -1. In that case the
				// message depends on whether the universe is finished, not on the score.
				int reachedScore = (int)GameController.Instance.LastScore+1;
			    if (reachedScore == 0)
			    {
			        if (User.UserManager.GetInstance().HasFinishedUniverse(currentUniverseId))
			        {
			            if (currentUniverseId == GameModels.ClassicalMusicUniverse.Id)
			            {
			                Share.share(filePath, string.Format(BaseShareWinUniverseMessage, hashtag));
			            }
			            else
			            {
			                Share.share(filePath, string.Format(BaseShareWinGameMessage));
			            }
			        }
                    else
                    {
                        // levelIndex starts at zero, so adding 1 gives the number shared. It is
                        // the first format argument and the hashtag is the second.
                        int currentReachedProgress = Score.UniverseProgressScore
                            .fromScore(User.UserManager.GetInstance().GetScoreForUniverse(currentUniverseId), currentUniverseId).levelIndex + 1;
                        Share.share(filePath, string.Format(BaseShareMessage, currentReachedProgress, hashtag));
                    }
			    } 
			    else if(GameController.Instance.HasWin)
				{
					if(currentUniverseId == GameModels.ClassicalMusicUniverse.Id)
					{
						Share.share(filePath, string.Format(BaseShareWinUniverseMessage, hashtag));
					}
					else
					{
						Share.share(filePath, string.Format(BaseShareWinGameMessage));
					}
				}
				else
				{
					Share.share(filePath, string.Format(BaseShareMessage, reachedScore, hashtag));
				}
			});
		}
	}
}
