/*
 * Plays levels in the game scene with timed taps and checks the outcomes: scoring and unlocking at
 * checkpoints, reduced points for late taps, a death and a restart from the checkpoint, chaining
 * into the next world, winning the universe, and the tutorial's freezes. StartLevel opens a level
 * and waits for the Playing state. PlayInTime takes a stop condition, a time bound and, in some
 * calls, a lateness and a number of frames to hold each freeze. Progress is read back through
 * UserManager, and one test relaunches to confirm it was saved.
 */
using System.Linq;
using FendaVex;
using UnityEngine;
using UnityEngine.UI;
using User;
using Xunit;

namespace Game.Tests
{
    public class PlayingTests : GameTest
    {
        /// <summary>
        /// Opens the level, presses Start and fails unless the Playing state arrives within the
        /// bound. It returns the controller so callers can keep checking its state.
        /// </summary>
        private static GameController StartLevel(World world, int levelIndex)
        {
            GameController game = OpenLevel(world, levelIndex);
            Program.Command("click StartButton");
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Playing, 2));
            return game;
        }

        [Fact]
        public void TapsInTimeCarryThePlayerToTheCheckpointWhichUnlocksAndSavesTheLevel()
        {
            if (Isolated()) return;
            Boot();
            StartLevel(FirstClassicalWorld, 0);

            // A perfect run to the first checkpoint shows 100 points, and the third star is then
            // completely filled.
            Assert.True(PlayInTime(() => Text("PointsEarned") == "100", 20));
            Assert.Equal(1f, GameObject.Find("Star3").GetComponent<Image>().fillAmount);
            // The next level becoming available marks the checkpoint. Level 1 keeps 100 points,
            // and the game is still Playing rather than Ended.
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[1]), 5));
            Assert.Equal(100f, UserManager.GetInstance().GetPointsEarned(FirstClassicalWorld.Levels[0]));
            Assert.Equal(GameUtils.State.Playing, GameController.Instance.GetCurrentGameState());
            // Any exception the engine recorded during the run fails the test.
            Assert.Empty(Engine.Exceptions);
            Restart(nameof(LevelStaysUnlockedAfterARestart));
        }

        private void LevelStaysUnlockedAfterARestart()
        {
            if (Isolated()) return;
            Boot();
            Assert.True(UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[1]));
            Assert.Equal(100f, UserManager.GetInstance().GetPointsEarned(FirstClassicalWorld.Levels[0]));
        }

        [Fact]
        public void LateTapsStillTurnButEarnLessThanTheirShare()
        {
            if (Isolated()) return;
            Boot();
            StartLevel(FirstClassicalWorld, 0);

            // Taps on the frames 0.05 to 0.06 s late are 0.01 to 0.02 s past the perfect window: 82%
            // to 91% of each tap's share.
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[1]), 20, 0.06f));
            // Points are out of 100 for the level, so 82 to 91% of each tap's share adds up to
            // about 82 to 91 points. The accepted range starts at 81.
            float points = UserManager.GetInstance().GetPointsEarned(FirstClassicalWorld.Levels[0]);
            Assert.InRange(points, 81f, 91f);
        }

        /// <summary>
        /// Imported from the native synthesizer library. After the death, the test requires it to
        /// return 0 for each of tracks 0 to 15.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("synthesizer")]
        private static extern int soundingNotes(int trackID);

        [Fact]
        public void MissedTapLosesThenStartContinuesFromTheLastCheckpoint()
        {
            if (Isolated()) return;
            Boot();
            GameController game = StartLevel(FirstClassicalWorld, 0);

            // With no taps the player falls before the first checkpoint, so the game ends unwon
            // with a last score between 0 and 1.
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Ended, 5));
            Assert.False(game.HasWin);
            Assert.InRange(game.LastScore, 0f, 1f);
            // After 1.5 seconds the menu canvas is back, the in-game canvas is hidden, and the
            // death counter reads 1.
            Engine.Run(1.5f);
            Assert.True(game.MenuUICanvas.activeSelf);
            Assert.False(game.IngameUICanvas.activeSelf);
            Assert.Equal(1, game.EndGamePopupManager.GetCurrentDeathCount());
            Assert.All(Enumerable.Range(0, 16), track => Assert.Equal(0, soundingNotes(track)));

            Program.Command("click StartButton");
            Assert.True(Engine.RunUntil(() => game.GetCurrentGameState() == GameUtils.State.Playing, 2));
            // Start after the death puts the unicorn back within one unit of z = 0, and perfect
            // taps then reach level 2.
            Assert.InRange(game.Unicorn.transform.position.z, -1f, 1f);
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(FirstClassicalWorld.Levels[1]), 20));
        }

        [Fact]
        public void EndOfAWorldChainsIntoTheNextWorldOfAnotherStartDirectionAndPlayGoesOn()
        {
            if (Isolated()) return;
            Boot();
            // Picks the first classical world whose next world starts in another direction, and
            // starts at that world's last level so its end comes within the play bound.
            World world = GameModels.ClassicalMusicUniverse.Worlds.First(w => w.NextWorld != null && w.NextWorld.StartDirection != w.StartDirection);
            GameController game = StartLevel(world, world.Levels.Length - 1);

            // The current world changing shows the chain took place. The new world must be the
            // NextWorld, with its display name in the NextWorldName text.
            Assert.True(PlayInTime(() => game.getCurrentWorld() != world, 20));
            Assert.Equal(world.NextWorld, game.getCurrentWorld());
            Assert.Equal(world.NextWorld.DisplayName, Text("NextWorldName"));
            // Play carries on through the new world's first checkpoint without ending.
            Assert.True(PlayInTime(() => UserManager.GetInstance().IsLevelAvailable(world.NextWorld.Levels[1]), 20));
            Assert.Equal(GameUtils.State.Playing, game.GetCurrentGameState());
        }

        [Fact]
        public void PerfectTapsFromALaterLevelCrossEachCheckpointWithoutADeathAtAnySpeed()
        {
            if (Isolated()) return;
            Boot();
            // Each started at a checkpoint, as a restart is: levels at 32 to 36 a second, then at 59
            // (1.18 a fixed step).
            foreach (var (world, start) in new[] { (FirstClassicalWorld, 8), (GameModels.MozartSymphony40, 17) })
            {
                GameController game = StartLevel(world, start);
                // Three checkpoints from each start. For start 8 these unlock levels 9, 10 and 11
                // by index, and each must leave 100 points on the level just finished while the
                // game stays Playing.
                for (int level = start + 1; level <= start + 3; level++)
                {
                    // The condition also stops on Ended, so a death fails the next assertion at
                    // once instead of waiting out the 10-second bound.
                    Assert.True(PlayInTime(() => game.GetCurrentGameState() == GameUtils.State.Ended || UserManager.GetInstance().IsLevelAvailable(world.Levels[level]), 10));
                    Assert.Equal(GameUtils.State.Playing, game.GetCurrentGameState());
                    Assert.Equal(100f, UserManager.GetInstance().GetPointsEarned(world.Levels[level - 1]));
                }
            }
        }

        [Fact]
        public void EndOfTheLastWorldWinsTheUniverse()
        {
            if (Isolated()) return;
            Boot();
            // Single requires exactly one world in the universe with no next world.
            World last = GameModels.ClassicalMusicUniverse.Worlds.Single(w => w.NextWorld == null);
            GameController game = StartLevel(last, last.Levels.Length - 1);

            Assert.True(PlayInTime(() => game.HasWin, 20));
            Assert.Equal("You finished this universe!", Text("CongratulationText"));
            Assert.True(Engine.RunUntil(() => game.MenuUICanvas.activeSelf, 6));
            // The last score equals the last level's index within the universe plus one.
            Assert.Equal(GameModels.GetLevelIndexWithinUniverse(last.Levels.Last()) + 1, game.LastScore);
        }

        [Fact]
        public void TutorialPlaysThroughItsHandAndFreezesThenTheUniverseListOpensTheFirstUniverse()
        {
            if (Isolated()) return;
            // Starts the program directly, not through Boot, so the screen with SkipButton comes
            // up first.
            Program.Start();
            Assert.True(Engine.RunUntil(() => GameObject.Find("SkipButton") != null, 10));
            Program.Command("click SkipButton");
            // Its freezes held 1, 2 and 3 frames: the settings replay the tutorial.
            for (int frames = 1; ; frames++)
            {
                // Each pass opens and closes the slides, starts the tutorial, waits for Frozen
                // with the hand shown, then plays through holding each freeze for frames frames.
                // Passes 1 and 2 replay the tutorial from the settings, and pass 3 leaves the
                // loop.
                Engine.Run(0.5f);
                Assert.NotNull(GameObject.Find("TutoSlides"));
                Program.Command("click CloseSlidesButton");
                Program.Command("click TutoStartButton");
                Assert.True(Engine.RunUntil(() => GameController.Instance.GetCurrentGameState() == GameUtils.State.Frozen, 10));
                Assert.NotNull(GameObject.Find("Hand"));

                Assert.True(PlayInTime(() => Loaded(GameSceneConstants.UniverseSelectionSceneName), 60, 0, frames));
                // Finishing the tutorial in any pass records it as discovered.
                Assert.True(UserManager.GetInstance().HasDiscoveredTutorial());
                if (frames == 3) break;
                Program.Command("click SettingsButton");
                Program.Command("click TutorialButton");
                Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName), 2));
            }

            // A universe's button is named by its id followed by Button.
            Program.Command("click " + GameModels.ClassicalMusicUniverseId + "Button");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.HomeSceneName), 2));
            Engine.Run(0.2f);
            Assert.True(GameObject.Find("Level1").GetComponent<Button>().enabled);
            // Level 1's index label is fully opaque.
            Assert.Equal(1f, GameObject.Find("Level1").GetComponent<LevelSelectionButton>().availableIndex.color.a);
            // Home holds one selection button for each level across all worlds of the universe.
            Assert.Equal(GameModels.GetUniverseById(GameModels.ClassicalMusicUniverseId).Worlds.Sum(w => w.Levels.Length), UnityEngine.Object.FindObjectsOfType<LevelSelectionButton>().Length);
            Program.Command("click PlayButton");
            Assert.True(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName), 2));
            Engine.Run(0.2f);
            Assert.Equal(FirstClassicalWorld, GameController.Instance.getCurrentWorld());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
