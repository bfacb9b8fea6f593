/*
 * Runs the launch screen by letting four jobs finish in any order: Facebook initialisation,
 * additive loading of the next scene, an optional launch interstitial with a timeout, and the user
 * gift request. Each job sets its own flag, and every completion handler re-checks
 * ReadyToExecuteMainJob so the last one to finish calls MainJob. On first launch MainJob shows the
 * Facebook and skip buttons; otherwise it unloads the launch scene. A Facebook reward popup can
 * lead into a notification registration popup, and the button and popup handlers unload the launch
 * scene when they finish.
 */
using System.Collections;
using System.Collections.Generic;
using static FendaVex.GameModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using User;
using Facebook;
using Facebook.Unity;
using FenroVioAds;

public class LaunchController : MonoBehaviour
{
	public TranslatedUIText mainText;
	public Button facebookConnectButton;
	public Button continueWithoutLoginButton;

	public GameObject unicornUnlock;
	public GameObject Loader;
	public NotifactionAskRegistrationPopupScript NotifactionAskRegistrationPopupScript;
	public CrossPromoInterstitialManager CrossPromoInterstitialManager;

	private LaunchPersistence _launchPersistence;
	private bool _isFirstLaunch;

	private bool _facebookLoaded;
	private bool _nextSceneLoaded;
	private bool _userGiftJobDone;
	private bool _interstitialJobDone;
	private bool _interstitialInDisplay;

	/// <summary>
	/// All four flags must be true; whichever job completes last triggers MainJob.
	/// </summary>
	private bool ReadyToExecuteMainJob
	{
		get
		{
			return _facebookLoaded
				&& _nextSceneLoaded
				&& _interstitialJobDone
				&& _userGiftJobDone;
		}
	}

	private void Awake()
	{
		_launchPersistence = LaunchPersistence.GetInstance();
		_isFirstLaunch = _launchPersistence.getIsFirstLaunch();

		SceneManager.sceneLoaded += OnSceneLoaded;

		// Returning players get the universe selection scene here; new players get the tutorial
		// game scene loaded in OnFacebookLoaded instead.
		if (UserManager.GetInstance().HasDiscoveredTutorial())
		{
			SceneManager.LoadSceneAsync(GameSceneConstants.UniverseSelectionSceneName, LoadSceneMode.Additive);
		}

		if (! FB.IsInitialized)
		{
			FacebookManager.sharedInstance().onFacebookLoadedEvent += OnFacebookLoaded;

			FacebookManager.sharedInstance().initialize();
		}
		else
		{
			// When Facebook is already initialised, the handler runs synchronously inside Awake,
			// before Start.
			OnFacebookLoaded();
		}
	}

	void OnDestroy()
	{
		if (unicornUnlock != null)
		{
			unicornUnlock.GetComponent<Skins.UnicornUnlockPopupScript>().onPopupWillCloseEvent -= RewardPopupWillClose;
		}
		SceneManager.sceneLoaded -= OnSceneLoaded;

		FacebookManager.sharedInstance().onFacebookLoadedEvent -= OnFacebookLoaded;
	}

	private void Start()
	{
		// No-ads users and first launches skip the interstitial, so its flag is set at once and
		// Game Center authentication starts immediately rather than after the ad.
		if (UserManager.GetInstance().HasNoAds() || _isFirstLaunch)
		{
			_interstitialJobDone = true;
			ApplicationGraph.GetGameCenterManager().authenticateUser(delegate (bool success) {});
		}
		else
		{
			// The timeout cancels the ad only if it never reached display; see
			// OnInterstitialLoadingTimedOut.
			StartCoroutine(StartInterstitialLoadingTimeOutRoutine());

			CrossPromoInterstitialManager.OnCrossPromoDisplayEvent += InterstitialDisplayed;
			CrossPromoInterstitialManager.OnCrossPromoFailureEvent += CrossPromoFailed;
			CrossPromoInterstitialManager.OnCrossPromoClosedEvent += InterstitialDismissed;

			CrossPromoInterstitialManager.DisplayInterstitial();
		}

		// Covers the case where the other jobs had already finished before Start set the
		// interstitial flag.
		if (ReadyToExecuteMainJob)
		{
			MainJob();
		}
	}

	private void ActivateUiComponents()
	{
		Loader.SetActive(false);

		mainText.gameObject.SetActive(true);
		facebookConnectButton.gameObject.SetActive(true);
		continueWithoutLoginButton.gameObject.SetActive(true);
	}

	private void InterstitialDisplayed(string placementId)
	{
		// Once the ad is on screen, the timeout no longer cancels it; the job then completes on
		// dismissal or failure.
		_interstitialInDisplay = true;
	}

	private void InterstitialDismissed(string placementId)
	{
		_interstitialJobDone = true;
		ApplicationGraph.GetGameCenterManager().authenticateUser(delegate (bool success) {});

		if (ReadyToExecuteMainJob)
		{
			MainJob();
		}

		ApplicationGraph.GetMusicPlayer().resetAudio();
	}

	private void CrossPromoFailed()
	{
	    _interstitialInDisplay = false;
		_interstitialJobDone = true;
		ApplicationGraph.GetGameCenterManager().authenticateUser(delegate (bool success) {});

		if (ReadyToExecuteMainJob)
		{
		    MainJob();
		}

        ApplicationGraph.GetMusicPlayer().resetAudio();
    }

    private IEnumerator StartInterstitialLoadingTimeOutRoutine()
	{
		yield return new WaitForSeconds(RemoteSettingsWrapper.launchInterstitialLoadingTimeOutInSec);
		OnInterstitialLoadingTimedOut();
	}

	private void OnInterstitialLoadingTimedOut()
	{
		// Nothing to cancel if the ad is showing or has already closed or failed.
		if (_interstitialInDisplay || _interstitialJobDone)
		{
			return;
		}

		ApplicationGraph.GetAdManager().cancelInterstitial();
		CrossPromoInterstitialManager.CancelCrossPromoDisplay();

		_interstitialJobDone = true;
		ApplicationGraph.GetGameCenterManager().authenticateUser(delegate (bool success) {});

		if (ReadyToExecuteMainJob)
		{
			MainJob();
		}
	}

	private void OnFacebookLoaded()
	{
		_facebookLoaded = true;

		if (! UserManager.GetInstance().HasDiscoveredTutorial())
		{
			FendaVex.GameSceneBundle gameSceneBundle = ApplicationGraph.GetGameSceneBundle();

			// Tutorial start: first world of the tutorial universe at level 0, not started
			// instantly. The gift request is skipped and its flag set directly.
			gameSceneBundle.SetWorldToLoad(TutorialUniverse.Worlds[0]);
			gameSceneBundle.SetStartLevelIndex(0);
			gameSceneBundle.SetInstantStart(false);

			SceneManager.LoadSceneAsync(GameSceneConstants.GameSceneName, LoadSceneMode.Additive);

			_userGiftJobDone = true;
			if (ReadyToExecuteMainJob)
			{
				MainJob();
			}

			return;
		}

		UserGift.UserGiftModule.GetInstance().SendUserGiftsRequest(delegate (bool success)
		{
			_userGiftJobDone = true;
			if (ReadyToExecuteMainJob)
			{
				MainJob();
			}
		});
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Either destination scene counts as the next scene; other scenes loading are ignored.
		if (scene.name.Equals(GameSceneConstants.UniverseSelectionSceneName) || scene.name.Equals(GameSceneConstants.GameSceneName))
		{
			_nextSceneLoaded = true;

			if (ReadyToExecuteMainJob)
			{
				MainJob();
			}
		}
	}

	private void MainJob()
	{
		// First launch keeps the launch scene for the login choice and persists the cleared flag,
		// so later launches unload it straight away.
		if (_isFirstLaunch)
		{
			ActivateUiComponents();
			_launchPersistence.setIsFirstLaunch(false);
		}
		else if (_interstitialJobDone)
		{
			SceneManager.UnloadSceneAsync(GameSceneConstants.LaunchSceneName);
		}

		_launchPersistence.incrementApplicationLaunch();

		bool connectedToFacebook = FacebookManager.sharedInstance().isLoggedIn();

		UserManager.GetInstance().SocialModule.onFacebookLoaded(connectedToFacebook, delegate (bool shouldRewardUser)
		{
			if (shouldRewardUser)
			{
				RewardUserForFacebookConnect();
			}
		});


		string providedId = ApplicationGraph.GetAdvertisingIdProvider().GetAdvertisingId();

		// The advertising id is forwarded only when non-empty; the SDK receives the inverse of
		// IsTrackingEnabled.
		if (!string.IsNullOrEmpty(providedId))
		{
			ApplicationGraph.GetLtvEventSender().SendAdvertisingId(providedId);
			End.EndSdk.SetupAdvertisingId(providedId, !ApplicationGraph.GetAdvertisingIdProvider().IsTrackingEnabled());
		}
	}

	public void OnFaceBookButtonPressed()
	{
		UserManager.GetInstance().SocialModule.FacebookConnect(
			delegate (FConnectResponse connectionResponse)
			{
				if (connectionResponse.shouldReward)
				{
					RewardUserForFacebookConnect();
				}
				else if (connectionResponse.connectionSucceeded)
				{
					StartCoroutine(CloseOldSceneWhenReady());
				}
			}
		);
	}

	public void OnSkipButtonPressed()
	{
		StartCoroutine(CloseOldSceneWhenReady());
	}

	/// <summary>
	/// The unload is requested immediately; yield break only makes this a coroutine for
	/// StartCoroutine.
	/// </summary>
	private static IEnumerator CloseOldSceneWhenReady()
	{
		SceneManager.UnloadSceneAsync(GameSceneConstants.LaunchSceneName);

		yield break;
	}

	private void RewardUserForFacebookConnect()
	{
		unicornUnlock.SetActive(true);

		// Paired with the removal in OnDestroy.
		unicornUnlock.GetComponent<Skins.UnicornUnlockPopupScript>().onPopupWillCloseEvent += RewardPopupWillClose;

		unicornUnlock.GetComponent<Skins.UnicornUnlockPopupScript>().ShowPopup(Skins.SkinConstants.FacebookLoginRewardSkinId);

		UserManager.GetInstance().OnRewardForFacebookLogin();
	}

	private void RewardPopupWillClose ()
	{
		if (End.EndSdk.ShouldRegisterToNotification())
		{
			// When registration is needed, the launch scene stays until the notification popup
			// closes.
			NotifactionAskRegistrationPopupScript.PopupDidCloseDelegate += NotifactionAskRegistrationPopupScriptDidClose;
			NotifactionAskRegistrationPopupScript.gameObject.SetActive(true);
			NotifactionAskRegistrationPopupScript.ShowPopup();
		} else
		{
			StartCoroutine(CloseOldSceneWhenReady());
		}
	}

	private void NotifactionAskRegistrationPopupScriptDidClose()
	{
		NotifactionAskRegistrationPopupScript.PopupDidCloseDelegate -= NotifactionAskRegistrationPopupScriptDidClose;
		NotifactionAskRegistrationPopupScript.gameObject.SetActive(false);
		NotifactionAskRegistrationPopupScript.HidePopup();

		StartCoroutine(CloseOldSceneWhenReady());
	}
}
