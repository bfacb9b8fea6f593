/*
 * Checks the translation lookup at run time, then scans the game's source for translated string
 * literals and confirms that each one has an entry in the English table. The first test builds the
 * manager by hand and reads its singleton. The second needs only the source tree on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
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
            // The key here carries surrounding whitespace, so this assertion expects the lookup to
            // ignore it.
            Assert.Equal("Deaths", " death\n".translate());
            Assert.Equal("no_such_key", "no_such_key".translate());
        }

        [Fact]
        public void EveryKeyTheCodeTranslatesHasItsEnglishText()
        {
            // Goes up five directories from the test binaries to reach the source tree, so the
            // test depends on the build output layout.
            string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src"));
            var english = JObject.Parse(File.ReadAllText(Path.Combine(root, "Resources/i18n/English.json")))["items"].Select(item => (string)item["key"]).ToList();
            // Group 1 captures the "key".translate() form and group 2 the translate("key") form.
            // Only literals without quotes or backslashes match. Distinct keeps each key once.
            var keys = Directory.GetFiles(root, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"""([^""\\]*)""\s*\.translate\(\)|translate\(\s*""([^""\\]*)""\s*\)"))
                .Select(match => match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value).Distinct().ToList();
            Assert.NotEmpty(keys);
            Assert.DoesNotContain(keys, key => !english.Contains(key));
        }
    }
}
