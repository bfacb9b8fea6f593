using FendaVex;
using UnityEngine;
using UnityEngine.UI;
using User;
using Xunit;

namespace Game.Tests
{
    public class PlayingTests : GameTest
    {
        [Fact]
        public void TutorialPlaysThroughItsHandAndFreezesThenOpensTheUniverseSelection()
        {
            if (Isolated()) return;
            Boot();
            Assert.True(Engine.RunUntil(() => GameObject.Find("SkipButton") != null, 10));
            Program.Command("click SkipButton");
            Engine.Run(0.5f);
            Assert.NotNull(GameObject.Find("TutoSlides"));
            Program.Command("click CloseSlidesButton");
            Program.Command("click TutoStartButton");
            Assert.True(Engine.RunUntil(() => GameController.Instance.GetCurrentGameState() == GameUtils.State.Frozen, 10));
            Assert.NotNull(GameObject.Find("Hand"));

            Assert.True(PlayInTime(() => Loaded(GameSceneConstants.UniverseSelectionSceneName), 60));
            Assert.True(UserManager.GetInstance().HasDiscoveredTutorial());
            Assert.Empty(Engine.Exceptions);
        }
    }
}
