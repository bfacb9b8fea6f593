/*
 * Shows or hides two offers on a skin-choosing screen: a Facebook-connect prompt and a
 * rewarded-video "evolve" offer. Awake subscribes to the social module's connection event and the
 * skin selector's click event, and OnDestroy removes both subscriptions. Start sets each panel's
 * visibility from the current selection, and OnNewSkinClicked repeats that check on every click.
 * OnFbConnect and OnRewardedVideo are button handlers that start asynchronous work and update
 * panels and popups in their callbacks. A completed video unlocks the reward skin, force-selects
 * it and shows the unlock popup.
 */
using UnityEngine;
using UnityEngine.UI;
using FendaVex;
using Skins;
using User;
using FenroVioAds;

public class SkinChooserController: MonoBehaviour
{
    public GameObject FacebookConnectContainer;

    public GameObject VideoRewardContainer;

    public GameObject UnlockUnicornPopup;

    public GameObject LoadingScreen;

    public Skin EndTutoRewardSkin;

    UserSocialModule _socialModule;

    SkinSelector _skinSelector;

    /// <summary>
    /// Reads the status on every access, so a connection made mid-screen counts at once.
    /// </summary>
    private bool IsConnected {
        get { return _socialModule.connectionStatus == UserSocialModule.ConnectionStatus.connected; }
    }

    /// <summary>
    /// Both fields are filled here because Start and the handlers use them, and Unity runs Awake
    /// before Start.
    /// </summary>
    void Awake()
    {
        _socialModule = UserManager.GetInstance().SocialModule;
        _socialModule.facebookDidConnectDelegate += OnExternalFacebookConnection;

        _skinSelector = ApplicationGraph.GetSkinSelector();
        _skinSelector.NewSkinClicked += OnNewSkinClicked;
    }

    void OnDestroy()
    {
        _socialModule.facebookDidConnectDelegate -= OnExternalFacebookConnection;
        _skinSelector.NewSkinClicked -= OnNewSkinClicked;
    }

    void Start() {
        // The connect prompt appears only for the Facebook reward skin and only while the user is
        // not connected.
        if (_skinSelector.GetSelectedSkin().Id == SkinConstants.FacebookLoginRewardSkinId && !IsConnected) {
            FacebookConnectContainer.SetActive(true);
        } else {
            FacebookConnectContainer.SetActive(false);
        }

        // Unlike OnNewSkinClicked, this initial check also requires SinglePick mode before
        // offering the video.
        if (_skinSelector.GetSelectionMode() == SkinSelector.SelectionMode.SinglePick && CanBeEvolved(_skinSelector.GetSelectedSkin())) {
            VideoRewardContainer.SetActive(true);
        } else {
            VideoRewardContainer.SetActive(false);
        }
    }

    /// <summary>
    /// The two response flags are tested separately, so one response can hide the prompt, show the
    /// reward popup, do both, or do neither.
    /// </summary>
    public void OnFbConnect() {
        UserManager.GetInstance().SocialModule.FacebookConnect((fbResponse) =>
        {
            if (fbResponse.connectionSucceeded)
            {
                FacebookConnectContainer.SetActive(false);
            }

            if (fbResponse.shouldReward)
            {
                UnlockUnicornPopup.SetActive(true);
                UnlockUnicornPopup.GetComponent<UnicornUnlockPopupScript>().ShowPopup(SkinConstants.FacebookLoginRewardSkinId);

                UserManager.GetInstance().OnRewardForFacebookLogin();
            }
        });
    }

    public void OnRewardedVideo()
    {
        // The check runs before the loading screen appears, so an offline tap never leaves it on
        // screen.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoInternetConnectionPopUp.Show();
            return;
        }

        var adManager = ApplicationGraph.Get().AdManager;
        // The loading screen stays up until one of the three callbacks below hides it.
        LoadingScreen.SetActive(true);

        // Callbacks are passed in the order reward, error, start, and each one hides the loading
        // screen.
        adManager.displayRewardVideoAd(AdsConstant.endTutoRewardVideoPlacement, (string placementId) =>
        {
            // Reward
            LoadingScreen.SetActive(false);
            // The skin is unlocked before it is force-selected and announced, so the selector and
            // popup see it as owned.
            UserManager.GetInstance().UnlockSkin(SkinConstants.EndTutoRewardSkinId);
            ApplicationGraph.GetStatsManager().LogUpgradeUnicornFromStore();
            ApplicationGraph.GetSkinSelector().ForceSelectedSkin(SkinConstants.EndTutoRewardSkinId);
            ShowSkinEvolvedPopUp(SkinConstants.EndTutoRewardSkinId);
            ApplicationGraph.GetMusicPlayer().resetAudio();
        }, (string placementId) =>
        {
            //error
            LoadingScreen.SetActive(false);
            MNPopup popup = new MNPopup("Error", "Video was skipped before the end, reward not awarded.");
            popup.AddAction("OK", null);
            popup.Show();
            ApplicationGraph.GetMusicPlayer().resetAudio();
        }, (string placementId) =>
        {
            //start
            LoadingScreen.SetActive(false);
        });
    }

    /// <summary>
    /// Hides the video offer, since its reward has just been given, then opens the unlock popup for
    /// the skin.
    /// </summary>
    private void ShowSkinEvolvedPopUp(string skinId)
    {
        VideoRewardContainer.SetActive(false);
        UnlockUnicornPopup.SetActive(true);
        UnlockUnicornPopup.GetComponent<UnicornUnlockPopupScript>().ShowPopup(skinId);
    }

    private void OnNewSkinClicked(Skin newClickedSkin)
    {
        // A null click means nothing is selected, so both offers are hidden.
        if (newClickedSkin == null) {
            FacebookConnectContainer.SetActive(false);
            VideoRewardContainer.SetActive(false);
            return;
        }

        // The Facebook case is tested first, so it wins even when the skin could also be evolved.
        if (newClickedSkin.Id == SkinConstants.FacebookLoginRewardSkinId && !IsConnected) {
            FacebookConnectContainer.SetActive(true);
            VideoRewardContainer.SetActive(false);
        } else if (CanBeEvolved(newClickedSkin)) {
            FacebookConnectContainer.SetActive(false);
            VideoRewardContainer.SetActive(true);
        } else {
            FacebookConnectContainer.SetActive(false);
            VideoRewardContainer.SetActive(false);
        }
    }

    void OnExternalFacebookConnection()
    {
        FacebookConnectContainer.SetActive(false);
    }

    /// <summary>
    /// Walks the skin's Evolution chain and returns false as soon as a skin has no Evolution. The
    /// score test reads one global evolve rule rather than the current skin, so the result is true
    /// when the first skin has an Evolution and that rule passes.
    /// </summary>
    static bool CanBeEvolved(Skin skin)
    {
        while(true)
        {
            if (skin.Evolution == null)
            {
                return false;
            }

            UnlockEvolve unlockEvolve = GameModels.EvolveUnicorn;
            float minScoreRequired = unlockEvolve.MandatoryMinimumScore;
            string worldId = unlockEvolve.UniverseUnlockId;
            string evolvedUnicornId = unlockEvolve.EvolvedSkinId;

            // Example: minimum 100 and score 120 gives true if the evolved skin is not yet
            // available; score 80 moves on to the next link.
            float score = UserManager.GetInstance().GetScoreForUniverse(worldId);
            if (score >= minScoreRequired && !UserManager.GetInstance().IsSkinAvailable(ApplicationGraph.GetSkinSelector().GetSkinById(evolvedUnicornId)))
            {
                return true;
            }

            // Steps one link along the chain; the loop ends at the first skin with no Evolution.
            skin = skin.Evolution;
        }
    }
}
