/*
 * Covers skins and unlocks across the game, home and universe scenes. This includes the skin
 * chooser's tiles, locks and unpaid purchase, skins earned by reaching a level or by evolving, the
 * Cosmos hoverboard, and a key that unlocks a universe. Tests open a level with OpenLevel, play
 * with PlayInTime or click objects by name, then read results from UserManager, the SkinSelector
 * and the universe-unlock storage. The first test relaunches to check that the chosen selection
 * mode was saved.
 */
using System.Linq;
using FendaVex;
using Skins;
using UnityEngine;
using UnityEngine.UI;
using User;
using Xunit;

namespace Game.Tests
{
    public class SkinsTests : GameTest
    {
        [Fact]
        public void SkinChooserShowsLocksRefusesUnpaidPurchaseAndKeepsTheChoice()
        {
            if (Isolated()) return;
            Boot();
            OpenLevel(FirstClassicalWorld, 0);
            Program.Command("click SkinChooserButton");
            Engine.Run(0.2f);
            SkinSelector selector = ApplicationGraph.GetSkinSelector();
            // The chooser shows one item for each base skin.
            Assert.Equal(selector.GetBaseSkins().Length, Object.FindObjectsOfType<SkinChooserItem>().Length);

            // The trailing number picks among the same-named tiles. Tile 3 is the Dragon skin and
            // shows a lock.
            Program.Command("click SkinTile(Clone) 3");
            Assert.Equal("Dragon", Text("SkinChooserTitle"));
            Assert.NotNull(GameObject.Find("SkinLock"));
            // With no payment set up, buying ends in a failure popup and skin_3 stays unavailable.
            Program.Command("click BuyButton");
            Engine.Run(0.5f);
            Assert.Equal("Purchase failed", MNPopup.Current.title);
            Assert.False(UserManager.GetInstance().IsSkinAvailable(selector.GetSkinById("skin_3")));

            // The random tile switches the selector to Random and hides the lock. Tile 1 then
            // switches back to single pick with skin_1, whose in-game model replaces the one on
            // the unicorn.
            Program.Command("click RandomTile(Clone)");
            Assert.Equal(SkinSelector.SelectionMode.Random, selector.GetSelectionMode());
            Assert.Null(GameObject.Find("SkinLock"));
            Program.Command("click SkinTile(Clone) 1");
            Assert.Equal(SkinSelector.SelectionMode.SinglePick, selector.GetSelectionMode());
            Assert.Equal("skin_1", selector.GetSelectedSkin().Id);
            Assert.Equal("skin_1InGame(Clone)", GameController.Instance.Unicorn.GetComponentInChildren<SkinnedPlayer>().name);
            Program.Command("click CloseSkinChooserButton");
            // Closing removes the scroll view, and the single-pick mode must still be there after
            // the relaunch.
            Assert.Null(GameObject.Find("SkinScrollView"));
            Restart(nameof(ChoiceIsKept));
        }

        private void ChoiceIsKept()
        {
            if (Isolated()) return;
            Boot();
            Assert.Equal(SkinSelector.SelectionMode.SinglePick, ApplicationGraph.GetSkinSelector().GetSelectionMode());
        }

        [Fact]
        public void ReachingALevelThatGivesASkinUnlocksItAndShowsItAfterTheGame()
        {
            if (Isolated()) return;
            Boot();
            // Finds the first level that names a skin to unlock, and opens the level before it so
            // reaching that level crosses a checkpoint.
            Level level = FirstClassicalWorld.Levels.First(l => l.IdOfSkinToUnlock != null);
            GameController game = OpenLevel(FirstClassicalWorld, level.Index - 1);
            Program.Command("click StartButton");
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(level), 20));
            Skin skin = ApplicationGraph.GetSkinSelector().GetSkinById(level.IdOfSkinToUnlock);
            Assert.True(UserManager.GetInstance().IsSkinAvailable(skin));
            // The unlock also sets the new-skins flag. After the game a title names the skin, and
            // closing it removes the unicorn canvas.
            Assert.True(UserManager.GetInstance().HasNewSkins());

            Assert.True(Engine.RunUntil(() => GameObject.Find("Title") != null, 10));
            Assert.Equal("New skin unlocked: " + skin.Name, Text("Title"));
            Program.Command("click CloseButton");
            Assert.Null(GameObject.Find("UnicornCanvas"));
        }

        [Fact]
        public void ReachingTheEvolveScoreOffersTheEvolvedSkinForAVideo()
        {
            if (Isolated()) return;
            Boot();
            World world = FirstClassicalWorld;
            // The evolve score is cast to int and used as a level index. For a score of 5, play
            // starts at index 4 and runs until Levels[5] unlocks.
            int evolveLevel = (int)GameModels.EvolveUnicorn.MandatoryMinimumScore;
            OpenLevel(world, evolveLevel - 1);
            Program.Command("click StartButton");
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(world.Levels[evolveLevel]), 20));
            Assert.True(Engine.RunUntil(() => GameObject.Find("EvolveVideoButton") != null, 10));
            // At the offer the evolved skin is not yet owned. Clicking the video button makes it
            // available within the bound.
            Assert.False(UserManager.GetInstance().IsSkinAvailable(ApplicationGraph.GetSkinSelector().GetSkinById(GameModels.EvolveUnicorn.EvolvedSkinId)));

            Program.Command("click EvolveVideoButton");
            Assert.True(Engine.RunUntil(() => UserManager.GetInstance().IsSkinAvailable(ApplicationGraph.GetSkinSelector().GetSkinById(GameModels.EvolveUnicorn.EvolvedSkinId)), 5));
        }

        [Fact]
        public void CosmosLevelRidesTheHoverboardReachesItsCheckpointAfterAContinueAndHomeShowsItsLevels()
        {
            if (Isolated()) return;
            Boot();
            World world = GameModels.CosmosUniverse.Worlds[0];
            // The current universe is set before the level opens, so the skinned runner is
            // parented under the Overboard clone.
            ApplicationGraph.GetUniverseManager().SetCurrentUniverseId(world.UniverseId);
            GameController game = OpenLevel(world, 0);
            SkinnedPlayer runner = game.Unicorn.GetComponentInChildren<SkinnedPlayer>();
            Assert.Equal("Overboard(Clone)", runner.transform.parent.name);

            Program.Command("click StartButton");
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Playing, 1));
            Assert.True(runner.gameObject.activeInHierarchy);
            // During play the runner is active but its trail object is off.
            Assert.False(runner.Trail.gameObject.activeSelf);
            // With no taps the run ends. After the menu returns, Start continues and timed taps
            // reach level 2.
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 5));
            Engine.Run(1.5f);
            Program.Command("click StartButton");
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(world.Levels[1]), 20));

            // Home after a death shows the Cosmos levels; the tutorial replayed from the settings is the tutorial universe.
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 20));
            Engine.Run(1.5f);
            Program.Command("click HomeButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.HomeSceneName), 2));
            Engine.Run(0.2f);
            // Home lists the Cosmos world's levels first, and the play label points at level 2.
            Assert.Equal(world.Id, Object.FindObjectsOfType<LevelSelectionButton>().First().worldId);
            Assert.Equal("Play level 2", Text("PlayLabel"));
            Program.Command("click BackButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.UniverseSelectionSceneName), 2));
            Program.Command("click SettingsButton");
            Program.Command("click TutorialButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName), 2));
            Engine.Run(0.5f);
            // Replaying the tutorial switches the current universe to the tutorial universe, and
            // the runner is no longer on the hoverboard.
            Assert.Equal(GameModels.TutorialUniverseId, ApplicationGraph.GetUniverseManager().GetCurrentUniverseId());
            Assert.NotEqual("Overboard(Clone)", GameController.Instance.Unicorn.GetComponentInChildren<SkinnedPlayer>().transform.parent.name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void KeyOnItsWorldUnlocksTheUniverseWhoseButtonOpensItAndClearsTheNewAreas()
        {
            if (Isolated()) return;
            Boot();
            Universe nebulane = GameModels.GetUniverseById(GameModels.NebulaneUniverseId);
            // The unlock condition gives a level index counted across all classical worlds in
            // order. The levels are flattened to find that level, and it is opened by its own
            // world and index.
            Level level = GameModels.ClassicalMusicUniverse.Worlds.SelectMany(w => w.Levels).ElementAt(nebulane.ProgressNeededToUnlock.levelIndex);
            OpenLevel(GameModels.GetWorldById(level.WorldId), level.Index);
            Program.Command("click StartButton");

            var storage = ApplicationGraph.GetInGameCollectibleController().UniverseUnlockInGameStorage;
            // Starting that level is enough for the storage to report nebulane's id as unlocked
            // within the bound.
            Assert.True(Engine.RunUntil(() => storage.GetUnlockedUniverseId() == nebulane.Id, 2));
            Assert.True(Engine.RunUntil(() => GameObject.Find("GiftText") != null, 10));
            Assert.Equal("You found a key! A new universe is unlocked.", Text("GiftText"));
            // A NewArea marker appears together with the gift text.
            Assert.NotNull(GameObject.Find("NewArea"));
            Program.Command("click UniverseUnlockCloseButton");
            Program.Command("click HomeButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.HomeSceneName), 2));
            Program.Command("click BackButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.UniverseSelectionSceneName), 2));
            Engine.Frame();
            // Back on the universe selection, only the second universe's new badge is shown.
            Assert.NotNull(GameObject.Find("NewUniverse2"));
            Assert.Null(GameObject.Find("NewUniverse3"));

            // Cosmos's button leaves the selection scene loaded, while the unlocked universe's
            // button opens its home on its first world.
            Program.Command("click " + GameModels.CosmosUniverseId + "Button");
            Engine.Run(0.5f);
            Assert.True(Loaded(GameSceneConstants.UniverseSelectionSceneName));
            Program.Command("click " + nebulane.Id + "Button");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.HomeSceneName), 2));
            Assert.Equal(nebulane.Worlds[0].Id, Object.FindObjectsOfType<LevelSelectionButton>().First().worldId);
            Program.Command("click BackButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.UniverseSelectionSceneName), 2));
            Engine.Frame();
            // Opening the universe clears its new badge.
            Assert.Null(GameObject.Find("NewUniverse2"));
        }
    }
}
