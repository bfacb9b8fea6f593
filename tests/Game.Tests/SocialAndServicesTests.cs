/*
 * Tests social and device services end to end by booting the game against stub web servers, a stub
 * Facebook SDK, a stub Play Games platform and a stub Android device. Each test drives the game
 * with Program.Command clicks and Engine time steps, then checks recorded requests, module state
 * and UI text. Two facts run across two launches: they pass the name of a private continuation to
 * Restart, and that continuation boots again and checks what carried over. Every test returns at
 * once when Isolated() is true. FriendOnTheBackend fills the stub user store, and the tests call
 * it before Boot.
 */
using System.Linq;
using Android;
using Facebook.Unity;
using FendaVex;
using Newtonsoft.Json.Linq;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using User;
using Xunit;

namespace Game.Tests
{
    public class SocialAndServicesTests : GameTest
    {
        /// <summary>A friend who already plays, halfway through the first classical level.</summary>
        private static void FriendOnTheBackend()
        {
            WebServers.Users["1000002"] = new JObject
            {
                { "id", "1000002" }, { "user_name", "Ada Friend" }, { "friend_ids", new JArray("1000001") },
                { "universes", new JObject { { GameModels.ClassicalMusicUniverseId, new JObject { { "universe_id", GameModels.ClassicalMusicUniverseId }, { "progress", 0.5 } } } } }
            };
        }

        [Fact]
        public void FacebookConnectFromTheBannerSyncsTheUserAndShowsFriendsOnTheTrack()
        {
            if (Isolated()) return;
            FriendOnTheBackend();
            Boot();
            GameController game = OpenLevel(FirstClassicalWorld, 0);
            // A connect from the banner is followed by one second of engine time so the login,
            // backend sync and avatar loading can finish before the asserts.
            Program.Command("click FacebookBanner");
            Engine.Run(1f);

            UserSocialModule social = UserManager.GetInstance().SocialModule;
            Assert.Equal(UserSocialModule.ConnectionStatus.connected, social.connectionStatus);
            Assert.Equal(2, social.FacebookFriends.Count);
            Assert.NotNull(social.userSprite);
            // The sync POST goes to the player's own user id and must carry the seeded friend's id
            // in its body.
            Assert.Contains(WebServers.Received["api.game-backend.example"], r => r.StartsWith("POST /v1/user/1000001 ") && r.Contains("\"1000002\""));
            Assert.Contains(WebServers.Received["demographics.example"], r => r.Contains("\"fid\":\"1000001\""));
            Assert.Contains("Fconnect", FB.LoggedEvents);
            Assert.Contains("fconnect", Installation()["Channels"].Select(c => (string)c));
            // The first connect opens a skin-unlock popup, and it must be closed before the
            // leaderboard can be checked.
            Assert.Equal("New skin unlocked: Blue Unicorn", GameObject.Find("Title").GetComponent<Text>().text);
            Program.Command("click CloseButton");
            Assert.NotNull(GameObject.Find("FacebookLeaderboard"));
            Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.name == "LeaderboardRank" && t.text == "#1");

            // In the next game scene, the friend's marker is set on the track where the friend stands.
            Program.Command("click HomeButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.HomeSceneName), 2));
            Program.Command("click PlayButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName), 2));
            Engine.Run(0.5f);
            Program.Command("click StartButton");
            // The friend progress list is private, so it is read by reflection. If the field is
            // renamed, GetField returns null and the test fails.
            var progresses = (System.Collections.Generic.List<Score.InGameFriendProgress>)typeof(GameController).GetField("_inGameFriendProgresses", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(GameController.Instance);
            // Single() requires exactly one friend marker, the one for the seeded friend.
            Vector3 point = progresses.Single().Point;
            // Only x and z are compared, within 0.01, so the indicator may sit at any height above
            // the track point. It has up to five seconds of engine time to appear.
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<InGameFriendProgressIndicator>().Any(i => Mathf.Abs(i.transform.position.x - point.x) < 0.01f && Mathf.Abs(i.transform.position.z - point.z) < 0.01f), 5));
        }

        [Fact]
        public void FailedOrOfflineFacebookConnectLeavesThePlayerDisconnected()
        {
            if (Isolated()) return;
            // Play Games sign-in is set to fail, so the leaderboard button shows the not-connected
            // popup, whose title is checked through its translation key.
            GooglePlayGames.PlayGamesPlatform.SignInSucceeds = false;
            Boot();
            OpenLevel(FirstClassicalWorld, 0);
            Program.Command("click LeaderboardButton");
            Assert.Equal("gamecenter_not_connected_error_title".translate(), MNPopup.Current.title);
            // A failed Facebook login keeps the status notConnected and leaves the connect banner
            // in the scene.
            FB.LoginOutcome = LoginOutcome.Fail;
            Program.Command("click FacebookBanner");
            Engine.Run(0.5f);
            Assert.Equal(UserSocialModule.ConnectionStatus.notConnected, UserManager.GetInstance().SocialModule.connectionStatus);
            Assert.NotNull(GameObject.Find("FacebookConnect"));

            // With no network the banner click is refused at once with a popup, and no engine time
            // runs before the check.
            Application.NetworkAvailable = false;
            Program.Command("click FacebookBanner");
            Assert.Equal("No internet connection", MNPopup.Current.title);
            Assert.Equal(UserSocialModule.ConnectionStatus.notConnected, UserManager.GetInstance().SocialModule.connectionStatus);
        }

        [Fact]
        public void ScoresGoToTheBackendAndJoinedFriendsBringASnailGift()
        {
            if (Isolated()) return;
            FriendOnTheBackend();
            Boot();
            UserManager.GetInstance().MarkTutorialAsDiscovered();
            UserManager.GetInstance().MarkReadyForAdventureScreenAsSeen();
            GameController game = OpenLevel(FirstClassicalWorld, 2);
            Program.Command("click FacebookBanner");
            Engine.Run(1f);
            Program.Command("click CloseButton");
            Program.Command("click StartButton");
            // RunUntil returns false if the state is not Ended within five seconds. The extra
            // second lets the score upload and the analytics events go out.
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 5));
            Engine.Run(1f);
            Assert.Contains(WebServers.Received["api.game-backend.example"], r => r.StartsWith("POST /v1/user/score/1000001"));
            // The game_report event carries its report as JSON text in params.report, so it is
            // parsed a second time. Last picks the most recent report.
            JObject report = JObject.Parse(LtvEvents().Last(e => (string)e["event"] == "game_report")["params"]["report"].ToString());
            Assert.Equal(FirstClassicalWorld.Levels[2].UniqueKey, (string)report["start_lvl"]);
            Assert.Equal(GameModels.ClassicalMusicUniverseId, (string)report["universe_id"]);

            // A lower score after it leaves the universe's progress as it was.
            float best = UserManager.GetInstance().GetScoreForUniverse(GameModels.ClassicalMusicUniverseId);
            game = OpenLevel(FirstClassicalWorld, 0);
            Program.Command("click StartButton");
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 5));
            Engine.Run(1f);
            Assert.InRange(best, 2f, 3f);
            Assert.Equal(best, UserManager.GetInstance().GetScoreForUniverse(GameModels.ClassicalMusicUniverseId));
            // The second launch continues in NextLaunchGetsTheGift, relying on the connection and
            // friend sync made in this launch.
            Restart(nameof(NextLaunchGetsTheGift));
        }

        private void NextLaunchGetsTheGift()
        {
            if (Isolated()) return;
            // The backend still knows the player and the friends synced at the last start.
            Boot();
            // Waits up to ten seconds for the launch scene to unload before checking that a gift
            // request for the player's id was sent.
            Assert.True(Engine.RunUntil(() => !Loaded(GameSceneConstants.LaunchSceneName), 10));
            Assert.Contains(WebServers.Received["api.game-backend.example"], r => r.Contains("/v1/gift/1000001"));

            // The popup is checked over successive frames: the count after the first frame, then
            // the title and description after the next.
            Engine.Frame();
            Assert.NotNull(GameObject.Find("NewFriendsConnectedPopup"));
            Assert.Equal("+1", GameObject.Find("NewFriendsConnectedPopup").transform.Find("Count").GetComponent<Text>().text);
            Engine.Frame();
            Assert.Equal("Your friends are here!", GameObject.Find("NewFriendsConnectedPopup").transform.Find("Title").GetComponent<Text>().text);
            Assert.Equal("Ada Friend joined the game: 1 snail for you!", GameObject.Find("NewFriendsConnectedPopup").transform.Find("Description").GetComponent<Text>().text);
            // One SnailBonus matches the single seeded friend and the "1 snail" text.
            Assert.Equal(1, ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<Consumables.SnailBonus>().CurrentAmount);
        }

        [Fact]
        public void EndInstallationIsCreatedOnceThenUpdated()
        {
            if (Isolated()) return;
            Boot();
            Engine.Run(1f);
            // On a first launch there must be exactly one create request and exactly one stored
            // installation.
            Assert.Single(WebServers.Received["end-sdk.example"], r => r.Contains("/_Installation/create"));
            Assert.Single(WebServers.Installations);
            Assert.False(string.IsNullOrEmpty((string)Installation()["DeviceToken"]));
            var device = ApplicationGraph.GetAdvertisingIdProvider();
            Assert.Equal(device.GetAdvertisingId(), (string)Installation()["AdvertisingID"]);
            // LimitAdTracking is stored as the inverse of IsTrackingEnabled.
            Assert.Equal(!device.IsTrackingEnabled(), (bool)Installation()["LimitAdTracking"]);
            Restart(nameof(NextLaunchUpdatesTheInstallation));
        }

        private void NextLaunchUpdatesTheInstallation()
        {
            if (Isolated()) return;
            Boot();
            Engine.Run(1f);
            Assert.DoesNotContain(WebServers.Received["end-sdk.example"], r => r.Contains("/_Installation/create"));
            // Last picks the newest update POST. The request must end with a space followed by the
            // value of the single installation the server stored.
            string update = WebServers.Received["end-sdk.example"].Last(r => r.StartsWith("POST /0.4/object/_Installation/"));
            // The server kept the installation across the restart and took the update.
            Assert.EndsWith(" " + WebServers.Installations.Single().Value, update);
        }

        [Fact]
        public void DeviceServicesAnswerTheBackKeyVolumeShareAndNotifications()
        {
            if (Isolated()) return;
            Boot();
            // Boot alone must already have scheduled a daily-reward notification through the
            // device stub.
            Assert.Contains(AndroidDevice.Requests, r => r.StartsWith("notification daily-reward"));
            GameController game = OpenLevel(FirstClassicalWorld, 0);

            // Each VolumeSwitch click toggles mute, so two clicks bring it back to unmuted.
            Program.Command("click VolumeSwitch");
            Assert.True(MusicController.GetInstance().IsMute());
            Program.Command("click VolumeSwitch");
            Assert.False(MusicController.GetInstance().IsMute());

            Program.Command("click StartButton");
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 5));
            Engine.Run(1.5f);
            Program.Command("click ShareButton");
            Engine.Run(0.5f);
            // The share request must start with the level message and hashtag and must name a .png
            // file.
            Assert.Contains(AndroidDevice.Requests, r => r.StartsWith("share \"I reached level 1 of this music runner! Can you beat my score? #classical") && r.Contains(".png"));

            Program.Command("click LeaderboardButton");
            // Sign-in is not set to fail here, so the leaderboard button opens the platform
            // leaderboard once.
            Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.Instance.LeaderboardShown);
            // The back key on the level opens the quit popup. Choosing its translated positive
            // action then requests that the application quit.
            Program.Command("back");
            Engine.Run(0.3f);
            Assert.Equal("FenroVio Music", MNPopup.Current.title);
            Program.Command("popup " + "popup_quit_app_positive_action".translate());
            Assert.True(Application.QuitRequested);
        }
    }
}
