/*
 * Drives the home screen's level selection. Awake keeps a single instance and resets the
 * checkpoint and platform pools. Start then fetches the shared game scene bundle, refreshes every
 * level button and shows or hides the ad banner. The navigation methods write the chosen world and
 * level index into that bundle before loading the game scene, so they rely on Start having run
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using FendaVex;
using FenroVioAds;
using User;
using Skins;
using UnityEngine.UI;

/// <summary>
/// Home controller.
/// Manages all UIs in HOME SCENE
/// </summary>
public class HomeController : MonoBehaviour {
    private static HomeController _sInstance;
    public FacebookIncitementManager facebookIncitement;
    public UnicornUnlockPopupScript unicornUnlock;
    /// <summary>
    /// Set once a specific level starts loading so that repeated calls to GoToSpecificLevel load
    /// the scene only once; nothing here clears it.
    /// </summary>
    public bool _isLoadingGame;

    /// <summary>
    /// Shared bundle that the game scene reads; it is assigned in Start, so it stays null until
    /// then.
    /// </summary>
    private GameSceneBundle _gameSceneBundle;

    public static HomeController GetInstance() {
        return _sInstance;
    }

    void Awake() {

        // A second controller destroys its own GameObject and returns before Init, so only the
        // instance that is kept resets the pools.
        if (_sInstance == null) {
            _sInstance = this;
        } else if (_sInstance != this) {
            Destroy(gameObject);
            return;
        }
        Init();
    }

    /// <summary>
    /// Writes only the world and start level, so instant start and snail mode keep whatever values
    /// the bundle already holds.
    /// </summary>
    public void GoToSpecificLevel(string worldId, int levelindex) {
        if(!_isLoadingGame) {
            World world = GameModels.GetWorldById(worldId);

            _gameSceneBundle.SetWorldToLoad(world);
            _gameSceneBundle.SetStartLevelIndex(levelindex);
            SceneManager.LoadScene(GameSceneConstants.GameSceneName);
            _isLoadingGame = true;
        }
    }

    public void GoToLeaderboard() {
        GameCenterManager.ShowLeaderboardOrShowPopUp();
    }

    /// <summary>
    /// Loads the last level the user has unlocked in the current universe, with instant start and
    /// snail mode turned off.
    /// </summary>
    public void PlayCurrentLevel() {
        Level currentLevel = UserManager.GetInstance().GetLastAvailableLevel(ApplicationGraph.GetUniverseManager().GetCurrentUniverseId());
        _gameSceneBundle.SetWorldToLoad(GameModels.GetWorldById(currentLevel.WorldId));
        _gameSceneBundle.SetStartLevelIndex(currentLevel.Index);
        _gameSceneBundle.SetInstantStart(false);
        _gameSceneBundle.SetSnailMode(false);
        SceneManager.LoadScene(GameSceneConstants.GameSceneName);

    }

    //Go back to select universe screen
    public void Back() {
        SceneManager.LoadScene(GameSceneConstants.UniverseSelectionSceneName);
    }


    /// <summary>
    /// Each level button shows whether its level is open, its stars, and the player on the level
    /// to play next.
    /// </summary>
    private void UpdateLevelButtons() {
        UserManager user = UserManager.GetInstance();
        Level currentLevel = user.GetLastAvailableLevel(ApplicationGraph.GetUniverseManager().GetCurrentUniverseId());
        // Each button's world id and level index select its level, and only the level equal to the
        // last available one shows the main user's indicator.
        foreach (LevelSelectionButton levelButton in FindObjectsOfType<LevelSelectionButton>()) {
            Level level = GameModels.GetWorldById(levelButton.worldId).Levels[levelButton.levelIndex];
            float points = user.GetPointsEarned(level);
            levelButton.updateEnableWithSkin(user.IsLevelAvailable(level), points,
                level == currentLevel ? CurrentLevelIndicator.DisplayMode.MainUserOnly : CurrentLevelIndicator.DisplayMode.Disabled,
                ApplicationGraph.GetWorldSkinManager().WorldSkinForWorldId(levelButton.worldId));
            levelButton.updateWithNbStars(GameUtils.ConvertPointsEarnedToStars(points));
        }
    }

    private void Init() {
        ApplicationGraph.GetCheckPointController().ResetPool();
        ApplicationGraph.GetPlatformController().ResetPool();

    }


    // Use this for initialization
    void Start() {
        facebookIncitement.PerformIncitementIfNeeded();
        _gameSceneBundle = ApplicationGraph.GetGameSceneBundle();
        UpdateLevelButtons();

        // Keeps BannerUIManager's shown flag matching whether the banner was displayed or hidden
        // for the default placement.
        bool displayAd = !UserManager.GetInstance().HasNoAds();

        if (displayAd) {
            ApplicationGraph.GetAdManager().displayBanner(AdsConstant.defaultBannerPlacement);
            BannerUIManager.instance.BannerShown = true;
        } else {
            ApplicationGraph.GetAdManager().hideBanner(AdsConstant.defaultBannerPlacement);
            BannerUIManager.instance.BannerShown = false;
        }


    }
}
