/*
 * Keeps one persistent MonoBehaviour that signs the player into Google Play Games through Unity's
 * Social API, reports universe scores to per-universe leaderboards and shows the leaderboard UI.
 * The first instance to Awake becomes the static instance and survives scene loads; later ones are
 * destroyed. isLogin starts false and becomes true only after a successful authenticateUser. That
 * flag gates both score posting and the static leaderboard entry point, which shows a translated
 * popup instead when not signed in.
 */
using UnityEngine.SocialPlatforms;
using UnityEngine;
using FendaVex;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;

public class GameCenterManager : MonoBehaviour
{
    public static void ShowLeaderboardOrShowPopUp()
    {
        if (GameCenterManager._instance == null)
        {
            // Throws when no instance has awoken yet, so one must be in a loaded scene first.
            throw new ArgumentException("GameCenter not initialized. A GameCenter object should be awaked before calling this method.");
        }

        if (GameCenterManager._instance.isLogin)
        {
            GameCenterManager._instance.showLeaderboard();
        }
        else
        {
            MNPopup mnpopup = new MNPopup(StringExtensions.translate("gamecenter_not_connected_error_title"), StringExtensions.translate("gamecenter_not_connected_error_message"));
            mnpopup.AddAction("Cancel", () => { });
            mnpopup.Show();
        }
    }

    private void Awake()
    {
        if (GameCenterManager._instance == null)
        {
            GameCenterManager._instance = this;
        }
        else
        {
            // Destroy(this) removes only this component, not its GameObject.
            UnityEngine.Object.Destroy(this);
            return;
        }
        UnityEngine.Object.DontDestroyOnLoad(this);
        this.Init();
    }

    public void authenticateUser(Action<bool> callback)
    {
        // Configures and activates Play Games as the Social platform on every call before
        // authenticating. A failed sign-in leaves isLogin as it was instead of resetting it.
        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(configuration);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) => {
            if (success) {
                this.isLogin = true;
                callback(true);
            } else {
                callback(false);
            }
        });
    }

    public void postScore(int score, string universeId, Action<bool> callback)
    {
        // Do not post the score of the tutorial universe
        if (universeId.Equals("TUTORIAL_UNIVERSE"))
        {
            return;
        }

        // The leaderboard id comes from the universe model looked up by id; the int score is
        // widened to long for ReportScore.
        string leaderboardId = FendaVex.GameModels.GetUniverseById(universeId).LeaderboardId;
        if (this.isLogin)
        {
            Social.ReportScore((long)score, leaderboardId, callback);
        } else {
            callback(false);
        }
    }

    public void showLeaderboard()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    public bool isLoggedIn()
    {
        return this.isLogin;
    }

    private void Init()
    {
        this.isLogin = false;
    }

    private static GameCenterManager _instance;
    [HideInInspector]
    public bool isLogin;
}
