/*
 * Covers consumables and paid features around a level. These are the snail start, rewarded videos
 * that give snails, skipping a level, popups offered after repeated deaths, death interstitials
 * and banners, and the no-ads and restore purchases. Tests set conditions before acting, such as
 * AdsSetting.Available before Boot and Store.PayNextPurchase before a click. Results are read from
 * the consumables manager, UserManager, the ad singletons, MNPopup and the recorded LTV and
 * web-server traffic. DieAgain is the shared step: start from the menu, wait for the fall, and let
 * the menu return.
 */
using System.Linq;
using Consumables;
using CTime;
using FendaVex;
using FenroVioAds;
using Servers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using User;
using Xunit;

namespace Game.Tests
{
    public class SnailSkipPurchaseAdsTests : GameTest
    {
        /// <summary>
        /// Because the manager gets or creates the consumable, a type not used yet in the run can
        /// still be added to or read.
        /// </summary>
        private static T Consumable<T>() where T : global::Consumable, new()
        {
            return ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<T>();
        }

        /// <summary>Starts again from the menu and runs until the player has fallen and the menu is back.</summary>
        private static void DieAgain(GameController game)
        {
            Program.Command("click StartButton");
            // Both waits must succeed: the first confirms the start, the second the fall with no
            // taps. The 1.5 s afterwards lets the menu return before the next click.
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Playing, 2));
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 5));
            Engine.Run(1.5f);
        }

        [Fact]
        public void StartWithSnailSpendsOneAndSlowsTimeAndWithoutOneSaysSo()
        {
            if (Isolated()) return;
            Boot();
            // One snail is added before the level opens, so its label reads 1.
            Consumable<SnailBonus>().AddToAmount(1);
            GameController game = OpenLevel(FirstClassicalWorld, 0);
            Assert.Equal("1", GameObject.Find("SnailLabel").GetComponent<Text>().text);

            Program.Command("click SnailButton");
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Playing, 2));
            // A snail start sets the time factor to the controller's SnailTimeFactor and spends
            // the snail. The factor goes back to 1 when the game ends.
            Assert.Equal(game.SnailTimeFactor, TimeController.GetTimeFactor());
            Assert.Equal(0, Consumable<SnailBonus>().CurrentAmount);

            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 5));
            Assert.Equal(1f, TimeController.GetTimeFactor());
            Engine.Run(1.5f);
            // With no snail left, the button opens the no-snail popup and the game stays Ended.
            Program.Command("click SnailButton");
            Assert.Equal("nosnail_popup_title".translate(), MNPopup.Current.title);
            Assert.Equal(GameUtils.State.Ended, game.GetCurrentGameState());
        }

        [Fact]
        public void RewardedVideoGivesOneSnailThenTheDoubleVideoTwo()
        {
            if (Isolated()) return;
            Boot();
            OpenLevel(FirstClassicalWorld, 0);
            // The rewarder offers 1 snail for the first video and 2 after it, taken through
            // DoubleBonusButton, so the count becomes 1 + 2 = 3.
            Assert.Equal(1, SnailBonusRewarder.sharedInstance().numSnailBonusToReward());

            Program.Command("click SnailRewardButton");
            Assert.True(Engine.RunUntil(() => GameObject.Find("PopUpWinSnailBonus") != null, 5));
            Assert.Equal(1, Consumable<SnailBonus>().CurrentAmount);
            Assert.Equal(2, SnailBonusRewarder.sharedInstance().numSnailBonusToReward());
            Program.Command("click DoubleBonusButton");
            Assert.True(Engine.RunUntil(() => Consumable<SnailBonus>().CurrentAmount == 3, 5));
            Program.Command("click SnailContinueButton");
            Assert.Null(GameObject.Find("PopUpWinSnailBonus"));

            // The next single reward says one again.
            Program.Command("click SnailRewardButton");
            Assert.True(Engine.RunUntil(() => GameObject.Find("PopUpWinSnailBonus") != null, 5));
            // The popup's count text shows +1 for this single reward.
            Assert.Equal("+1", GameObject.Find("PopUpWinSnailBonus").GetComponent<PopUpWinSnailBonus>().CountText.text);
        }

        [Fact]
        public void SkipLevelSpendsAnOwnedSkipElseTheUnpaidPurchaseFails()
        {
            if (Isolated()) return;
            Boot();
            GameController game = OpenLevel(FirstClassicalWorld, 0);
            // With no skip owned, the button attempts a purchase, which fails when unpaid: an
            // error popup, level 2 still locked, and no loading screen left behind.
            Program.Command("click SkipLevelButton");
            Engine.Run(0.5f);
            Assert.Equal("purchase_error_title".translate(), MNPopup.Current.title);
            Assert.False(UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[1]));
            Assert.Null(GameObject.Find("LoadingScreen"));

            // With one skip owned, the same button spends it, unlocks level 2, and the progress
            // text reads 02.
            Consumable<SkipLevel>().AddToAmount(1);
            Program.Command("click SkipLevelButton");
            Engine.Run(0.2f);
            Assert.True(UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[1]));
            Assert.Equal(0, Consumable<SkipLevel>().CurrentAmount);
            Assert.Equal("02", GameObject.Find("LevelProgress").GetComponent<Text>().text);
            Program.Command("click StartButton");
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Playing, 2));
        }

        [Fact]
        public void WithoutAdsEachSnailVideoSaysSoOnce()
        {
            if (Isolated()) return;
            // Ads are made unavailable before Boot.
            AdsSetting.Available = false;
            Boot();
            OpenLevel(FirstClassicalWorld, 0);
            int shown = 0;
            // Popups are counted through the log, by lines that start with [popup] followed by the
            // translated error title.
            Debug.logged += (text, stack, type) => shown += text.StartsWith("[popup] " + "snail_error_title".translate()) ? 1 : 0;
            for (int offer = 1; offer <= 2; offer++)
            {
                Program.Command("click SnailRewardButton");
                // Ten seconds per offer. The count must rise by exactly one each time, and no
                // snail is given.
                Engine.Run(10f);
                Assert.Equal(offer, shown);
            }
            Assert.Equal(0, Consumable<SnailBonus>().CurrentAmount);
        }

        [Fact]
        public void VideoForSnailAfterDeathsReportsTheYesAsThePopupsAction()
        {
            if (Isolated()) return;
            Boot();
            GameController game = OpenLevel(FirstClassicalWorld, 0);
            // Offered again ten deaths after the next level is reached: each answer is reported once.
            for (int offer = 1; offer <= 2; offer++)
            {
                while (GameObject.Find("WatchVideoForSnailPopupYes") == null) DieAgain(game);
                // Each popup ignores clicks until its interaction delay has passed, so the test
                // waits that long before answering.
                Engine.Run(PopupGenericReward.InteractionEnablingDelay);
                Program.Command("click WatchVideoForSnailPopupYes");
                Assert.True(Engine.RunUntil(() => GameObject.Find("UseSnailAfterVideoPopupYes") != null, 10));
                Engine.Run(PopupGenericReward.InteractionEnablingDelay);
                Program.Command("click UseSnailAfterVideoPopupYes");
                Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Playing, 2));
                // The snail won by the video is used for this start, so the count is back to 0
                // once play begins.
                Assert.Equal(0, Consumable<SnailBonus>().CurrentAmount);
                // Levels[offer] is level 2 on the first pass and level 3 on the second.
                Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[offer]), 30));
                Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 10));
                Engine.Run(1.5f);
            }
            // For both placements the LTV events must be display then action, twice, one pair for
            // each offer.
            foreach (string placement in new[] { Ltv.PopupPlacementName.winSnailRewardVideoAfterFailPopup, Ltv.PopupPlacementName.useSnailAfterVideoPopup })
            {
                var events = LtvEvents().Where(e => (string)e["params"]["placement"] == placement).Select(e => (string)e["event"]);
                Assert.Equal(new[] { "popup_display", "popup_action", "popup_display", "popup_action" }, events);
            }
        }

        [Fact]
        public void ThirtyDeathsOnALevelGiftASkip()
        {
            if (Isolated()) return;
            // The death interstitial comes due but cannot show: the offers after it still come.
            AdsSetting.Available = false;
            Boot();
            GameController game = OpenLevel(FirstClassicalWorld, 0);
            // Deaths 1 to 29 each answer No to whichever offer popups came up, and the skip gift
            // must not show yet. The 30th death brings it.
            for (int death = 1; death < 30; death++)
            {
                DieAgain(game);
                foreach (string no in new[] { "WatchVideoForSnailPopupNo", "GiftSnailPopupNo", "InviteFriendsForSnailPopupNo" })
                {
                    if (GameObject.Find(no) != null)
                    {
                        Engine.Run(PopupGenericReward.InteractionEnablingDelay);
                        Program.Command("click " + no);
                    }
                }
                Assert.Null(GameObject.Find("GiftSkipLevelPopup"));
            }
            DieAgain(game);
            Assert.NotNull(GameObject.Find("GiftSkipLevelPopup"));
            Engine.Run(PopupGenericReward.InteractionEnablingDelay);
            Transform gift = GameObject.Find("GiftSkipLevelPopup").transform;
            // The gift names the level as 01, and accepting it unlocks level 2.
            Assert.Equal("A gift for you: skip this level?", gift.Find("Description").GetComponent<Text>().text);
            Assert.Equal("Skip level 01", gift.Find("PositiveAnswer").GetComponent<Text>().text);
            Program.Command("click GiftSkipLevelPopupYes");
            Assert.True(UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[1]));
        }

        [Fact]
        public void DeathInterstitialWaitsForEnoughGameTimeAndNoAdsStopsAdsOncePaid()
        {
            if (Isolated()) return;
            Boot();
            // Boot must already have sent at least one request to the mediation config host.
            Assert.NotEmpty(WebServers.Received["api.mediation-config.example"]);
            GameController game = OpenLevel(FirstClassicalWorld, 0);
            DieAgain(game);
            // After one short game, the accumulated game time is between 1 and the remote time
            // between interstitials, and the banner is shown.
            float afterShortGame = AdManager.instance.TimeSpentInGame;
            Assert.InRange(afterShortGame, 1f, RemoteSettingsWrapper.gameTimeBetweenInterstitials);
            Assert.True(BannerUIManager.instance.BannerShown);

            Program.Command("click StartButton");
            // A longer game over two checkpoints ends in a death. The time counter dropping back
            // to 0 follows the interstitial, which the server also recorded as ad_displayed for
            // death_interstitial.
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[2]), 30));
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 10));
            Assert.True(Engine.RunUntil(() => AdManager.instance.TimeSpentInGame == 0f, 5));
            // One banner shown a death, one event.
            Assert.Equal(2, LtvEvents().Count(e => (string)e["event"] == "banner_show"));
            Assert.Contains(WebServers.Received["ev.mediation-config.example"], r => r.Contains("\"ad_displayed\"") && r.Contains("death_interstitial"));

            // With the next purchase paid, no ads succeeds: the flag is set, the installation's
            // channels include no-ads, and the banner and the button disappear.
            Store.PayNextPurchase();
            Program.Command("click NoAdsButton");
            Engine.Run(0.5f);
            Assert.True(UserManager.GetInstance().HasNoAds());
            Assert.Contains("no-ads", Installation()["Channels"].Select(c => (string)c));
            Assert.False(BannerUIManager.instance.BannerShown);
            Assert.Null(GameObject.Find("NoAdsButton"));
            DieAgain(game);
            // Game time still accumulates after no ads, but the death interstitial is no longer
            // due for the world.
            Assert.True(AdManager.instance.TimeSpentInGame > 0f);
            Assert.False(DeathInterstitialController.sharedInstance().shouldBeDisplayedForWorld(FirstClassicalWorld));
        }

        [Fact]
        public void RestoreButtonRunsTheStoreRestoreAndReportsIt()
        {
            if (Isolated()) return;
            Boot();
            UserManager.GetInstance().MarkTutorialAsDiscovered();
            // The universe selection is loaded directly after the tutorial is marked discovered,
            // without a relaunch.
            UnityEngine.SceneManagement.SceneManager.LoadScene(GameSceneConstants.UniverseSelectionSceneName);
            Engine.Run(0.2f);
            Program.Command("click SettingsButton");
            Program.Command("click RestoreButton");
            Assert.True(Engine.RunUntil(() => MNPopup.Current != null, 5));
            // Restore reports success in a popup and leaves no loading screen behind.
            Assert.Equal("Purchases restored", MNPopup.Current.title);
            Assert.Null(GameObject.Find("LoadingScreen"));
        }
    }
}
