/*
 * Drives the menu scenes through scripted clicks: the first-visit congratulations and the birthday
 * snail bonus on the universe selection, the quality, no-ads and tutorial-replay buttons in the
 * settings, and the home screen's level list. Multi-run scenarios end a run with Restart, passing
 * the name of the private method that carries on. Each of those methods repeats the Isolated guard
 * and Boot. It also relies on what the earlier run stored: the tutorial flag, the congratulations
 * flag, the birthday, the bonus timestamp and the quality.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
#pragma warning disable SYSLIB0011 // the game stores the bonus time with BinaryFormatter
using CQualityConfig;
using FendaVex;
using UnityEngine;
using UnityEngine.UI;
using User;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>A first run that marks the tutorial seen, so the next start opens the universe selection.</summary>
        private void AfterTutorial(string next)
        {
            // The tutorial must be marked discovered during this first boot, before Restart, so
            // the stored flag is present for the next launch.
            Boot();
            UserManager.GetInstance().MarkTutorialAsDiscovered();
            Restart(next);
        }

        [Fact]
        public void UniverseSelectionShowsTheCongratulationsOnceThenTheDailySnailBonusWithTheBirthdayBonus()
        {
            if (Isolated()) return;
            AfterTutorial(nameof(FirstVisitShowsCongratulations));
        }

        private void FirstVisitShowsCongratulations()
        {
            if (Isolated()) return;
            Boot();
            Engine.Frame();
            Assert.True(Loaded(GameSceneConstants.UniverseSelectionSceneName));
            Assert.Equal("You are ready for the adventure!", GameObject.Find("CongratulationsText").GetComponent<Text>().text);
            Program.Command("click CongratulationsCloseButton");
            Assert.Null(GameObject.Find("CongratulationsText"));
            // Closing the popup must set this stored flag, because the follow-up run expects the
            // congratulations text to be gone.
            Assert.True(UserManager.GetInstance().HasSeenReadyForAdventureScreen());

            // The daily bonus was last collected 13 hours ago, and today is the player's birthday.
            UserManager.GetInstance().SetUserBirthday(DateTime.Now.Month, DateTime.Now.Day);
            // The timestamp is serialized with BinaryFormatter in UTC, 13 hours back. Together
            // with today as the birthday, it sets up the follow-up launch to show the bonus popup.
            using (FileStream file = File.Create(Application.persistentDataPath + "/last-snail-bonus-collected-time.dat"))
            {
                new BinaryFormatter().Serialize(file, DateTime.UtcNow.AddHours(-13));
            }
            Restart(nameof(NextVisitCollectsTheBirthdaySnailBonus));
        }

        private void NextVisitCollectsTheBirthdaySnailBonus()
        {
            if (Isolated()) return;
            Boot();
            Assert.Null(GameObject.Find("CongratulationsText"));
            Assert.NotNull(GameObject.Find("PopUpWinSnailBonus"));
            // The snail count must equal the birthday amount exactly, and Continue then closes the
            // popup.
            Assert.Equal(Consumables.SnailBonusCollector.NumberOfSnailBonusWonOnBirthday, ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<Consumables.SnailBonus>().CurrentAmount);
            Program.Command("click SnailContinueButton");
            Assert.Null(GameObject.Find("PopUpWinSnailBonus"));
        }

        [Fact]
        public void SettingsMenuSavesTheQualityAndReplaysTheTutorialWhichCanBeSkipped()
        {
            if (Isolated()) return;
            AfterTutorial(nameof(SettingsFromTheUniverseSelection));
        }

        private void SettingsFromTheUniverseSelection()
        {
            if (Isolated()) return;
            Boot();
            Program.Command("click SettingsButton");
            Assert.NotNull(GameObject.Find("SettingsCanvas"));
            Program.Command("click HighQualityButton");
            // The quality change is applied at once: the high config gives a screen width of 1080
            // and the low one 540. The low config, chosen last, is what QualityIsKept expects
            // after the relaunch.
            Assert.Equal(QualityConfigSelector.HighConfig, ApplicationGraph.GetQualityConfigSelector().GetCurrentConfig());
            Assert.Equal(1080, Screen.width);
            Program.Command("click LowQualityButton");
            Assert.Equal(540, Screen.width);

            // Without a paid purchase the no-ads flag stays off. The loading screen must also be
            // gone half a second after the failed purchase.
            Program.Command("click NoAdsButton");
            Engine.Run(0.5f);
            Assert.False(UserManager.GetInstance().HasNoAds());
            Assert.Null(GameObject.Find("LoadingScreen"));

            Program.Command("click CloseButton");
            Assert.Null(GameObject.Find("SettingsCanvas"));
            Program.Command("click SettingsButton");
            Program.Command("click TutorialButton");
            // The second argument bounds the wait, and a false return fails the assertion.
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName), 2));
            // Replaying the tutorial from the settings opens the tutorial universe's first world.
            Assert.Equal(GameModels.TutorialUniverse.Worlds[0], GameController.Instance.getCurrentWorld());
            Program.Command("click SkipTutoButton");
            // Skipping asks for confirmation, and this command answers the popup with Skip, which
            // leads back to the universe selection.
            Program.Command("popup Skip");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.UniverseSelectionSceneName), 2));
            Restart(nameof(QualityIsKept));
        }

        private void QualityIsKept()
        {
            if (Isolated()) return;
            Boot();
            // Only the last quality chosen survives the relaunch.
            Assert.Equal(QualityConfigSelector.LowConfig, ApplicationGraph.GetQualityConfigSelector().GetCurrentConfig());
        }

        [Fact]
        public void HomeShowsOpenLevelsWithStarsAndGoesToThem()
        {
            if (Isolated()) return;
            Boot();
            // Level 2 is unlocked and level 1 gets 100 points, which the home screen shows as
            // three stars on Level1.
            World world = FirstClassicalWorld;
            UserManager.GetInstance().UnlockLevel(world.Levels[1]);
            UserManager.GetInstance().SetPointsEarned(world.Levels[0], 100f);
            OpenLevel(world, 0);
            Program.Command("click HomeButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.HomeSceneName), 2));
            Engine.Run(0.2f);

            Assert.True(GameObject.Find("Level1").GetComponent<Button>().enabled);
            Assert.Equal(3, GameObject.Find("Level1").GetComponentsInChildren<StarImage>().Length);
            // Level 3 is still locked: its button is disabled, it carries a padlock, and clicking
            // it below leaves the home scene loaded.
            Assert.False(GameObject.Find("Level3").GetComponent<Button>().enabled);
            Assert.NotNull(GameObject.Find("Level3").transform.Find("Padlock"));
            // The play label points at level 2, the highest unlocked level. Play opens that level,
            // shown as "02" in the game scene.
            Assert.Equal("Play level 2", GameObject.Find("PlayLabel").GetComponent<Text>().text);

            Program.Command("click Level3");
            Engine.Run(0.2f);
            Assert.True(Loaded(GameSceneConstants.HomeSceneName));
            Program.Command("click PlayButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName), 2));
            Engine.Run(0.2f);
            Assert.Equal(world, GameController.Instance.getCurrentWorld());
            Assert.Equal("02", GameObject.Find("LevelProgress").GetComponent<Text>().text);

            Program.Command("click HomeButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.HomeSceneName), 2));
            Program.Command("click BackButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.UniverseSelectionSceneName), 2));
        }
    }
}
