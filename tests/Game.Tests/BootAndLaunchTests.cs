using MainAssetBundle;
using Newtonsoft.Json.Linq;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using User;
using Xunit;

namespace Game.Tests
{
    public class BootAndLaunchTests : GameTest
    {
        [Fact]
        public void BootShowsLoadingProgressThenLaunchesWithEveryServiceUp()
        {
            if (Isolated()) return;
            Program.Start();
            // Read right after Program.Start, before the test itself runs any frames.
            Assert.Equal("Loading 0%", GameObject.Find("LoadingMessage").GetComponent<Text>().text);

            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.LaunchSceneName), 10));
            Assert.False(Loaded(GameSceneConstants.StartApplicationSceneName));
            // One MIDI song asset must be loaded for each world in AllWorlds.
            Assert.Equal(FendaVex.GameModels.AllWorlds.Length, MainAssetBundleManager.instance.allMidiSongAsset.Count);
            Assert.True(ApplicationGraph.GetMusicPlayer().isActiveAndEnabled);
            Assert.True(ApplicationGraph.GetMediationManager().isActiveAndEnabled);
            Assert.True(ApplicationGraph.GetQualityConfigSelector().isActiveAndEnabled);
            Assert.Equal("skin_1", ApplicationGraph.GetSkinSelector().GetSelectedSkin().Id);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FirstLaunchOffersFacebookOrSkipAndLaterLaunchesGoStraightOn()
        {
            if (Isolated()) return;
            Program.Start();
            Assert.True(Engine.RunUntil(() => GameObject.Find("SkipButton") != null, 10));
            Assert.Equal("Connect with Facebook to get a free unicorn and play with your friends!", GameObject.Find("MainText").GetComponent<Text>().text);

            Program.Command("click SkipButton");
            Engine.Run(0.5f);
            Assert.False(Loaded(GameSceneConstants.LaunchSceneName));
            Assert.True(Loaded(GameSceneConstants.GameSceneName));
            Assert.Equal(FendaVex.GameModels.TutorialUniverse.Worlds[0], FendaVex.GameController.Instance.getCurrentWorld());
            // Restart passes this run's persistentDataPath through an environment variable, so
            // SecondLaunch boots on the data this first launch saved.
            Restart(nameof(SecondLaunch));
        }

        private void SecondLaunch()
        {
            if (Isolated()) return;
            Program.Start();
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName) && !Loaded(GameSceneConstants.LaunchSceneName), 15));
            // The expected count of 2 is the first launch in the calling test plus this one.
            Assert.Equal(2, LaunchPersistence.GetInstance().getNumberOfApplicationLaunch());
        }

        [Fact]
        public void LaterLaunchShowsTheCrossPromoVideoUntilClosed()
        {
            if (Isolated()) return;
            Boot();
            // Boot runs a whole first launch, so the launch after Restart counts as a later one,
            // where the cross promo can appear.
            Restart(nameof(LaunchWithACrossPromo));
        }

        private void LaunchWithACrossPromo()
        {
            if (Isolated()) return;
            WebServers.CrossPromoAds = new JObject { { "ads", new JArray(new JObject {
                { "id", "promo-1" }, { "link", "https://images.example/promo-1.mp4" },
                { "redirect_link", "https://store.example/promo-1" }, { "image_link", "https://images.example/promo-1.png" } }) } };
            Program.Start();
            Assert.True(Engine.RunUntil(() => GameObject.Find("VideoContainer") != null, 10));
            Assert.True(Loaded(GameSceneConstants.LaunchSceneName));
            // Runs one second past the interstitial loading timeout; the launch scene must still
            // be loaded, because the timeout does not close a video that is already shown.
            Engine.Run(RemoteSettingsWrapper.launchInterstitialLoadingTimeOutInSec + 1);
            Assert.True(Loaded(GameSceneConstants.LaunchSceneName));

            Program.Command("click CloseInterstitialButton");
            Assert.True(Engine.RunUntil(() => !Loaded(GameSceneConstants.LaunchSceneName), 2));
        }

        [Fact]
        public void FacebookConnectOnFirstLaunchRewardsTheFacebookSkin()
        {
            if (Isolated()) return;
            Program.Start();
            Assert.True(Engine.RunUntil(() => GameObject.Find("FacebookConnectButton") != null, 10));

            Program.Command("click FacebookConnectButton");
            Engine.Run(1f);
            Assert.Equal("New skin unlocked: Blue Unicorn", GameObject.Find("Title").GetComponent<Text>().text);
            Assert.True(UserManager.GetInstance().WasRewardedForFacebookLogin());

            Program.Command("click CloseButton");
            Engine.Run(0.5f);
            Assert.False(Loaded(GameSceneConstants.LaunchSceneName));
            // Marked before Restart, so the relaunch starts on saved data with the tutorial
            // already done.
            UserManager.GetInstance().MarkTutorialAsDiscovered();
            Restart(nameof(LoggedInRelaunchSyncsOnce));
        }

        private void LoggedInRelaunchSyncsOnce()
        {
            if (Isolated()) return;
            // Read from the saved data before Boot, so the assertion below expects Boot to add
            // exactly one launch.
            int launches = LaunchPersistence.GetInstance().getNumberOfApplicationLaunch();
            Boot();
            Engine.Run(3f);
            Assert.Equal(launches + 1, LaunchPersistence.GetInstance().getNumberOfApplicationLaunch());
            // Exactly one received request may match; the space after the user id keeps longer ids
            // such as 10000012 from matching.
            Assert.Single(WebServers.Received["api.game-backend.example"], r => r.StartsWith("POST /v1/user/1000001 "));
        }
    }
}
