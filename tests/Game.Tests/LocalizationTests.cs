using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : GameTest
    {
        [Fact]
        public void TranslatesFromEnglishAndFallsBackToTheKey()
        {
            if (Isolated()) return;
            new GameObject("Localization").AddComponent<LocalizationManager>();

            Assert.True(LocalizationManager.instance.GetIsReady());
            Assert.Equal("Loading", "start_application_loading".translate());
            Assert.Equal("Deaths", " death\n".translate());
            Assert.Equal("no_such_key", "no_such_key".translate());
        }
    }
}
