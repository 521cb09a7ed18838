/*
 * Checks that the thought text follows the chosen language. It first follows the game's own
 * language, then the plugin's Language setting, which maps a regional code such as pt-br onto its
 * base language's column and falls back to English for unknown codes. The last two tests write a
 * JSON file into a Localization folder beside the plugin assembly, select that language and read
 * the thought. Each one deletes its file in a finally block, so later tests start without it.
 */
using System.IO;
using GK2DayPlanner;
using GK2ThoughtfulWeek.Example;
using LazyBearTechnology;
using UnityEngine;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class LanguageTests : PluginTest
    {
        [Fact]
        public void The_thought_speaks_the_games_language()
        {
            // The game language is a static shared by every test, so it is set before loading and
            // put back to "en" at the end. If an assertion fails first, it stays at "ru".
            LLBase.CurrentLang = "ru";
            LoadQuiet();
            Host.Run(1f);                                   // the game's language settles
            Host.Press(KeyCode.U);
            Assert.StartsWith("(day_pride) Гордыня\n", GameHost.LastThought);
            LLBase.CurrentLang = "en";
        }

        [Theory]
        [InlineData("pt-br", "(day_pride) Orgulho")]        // a longer code falls on its language's column
        [InlineData("zz", "(day_pride) Pride")]             // an unknown one on English
        public void The_Language_setting_picks_the_column(string language, string expected)
        {
            LoadQuiet();
            Setting<string>("Language", "Language").Value = language;
            Host.Press(KeyCode.U);
            Assert.StartsWith(expected + "\n", GameHost.LastThought);
        }

        /// <summary>
        /// The folder is taken from the Plugin assembly's location, so the test writes where the
        /// plugin looks, whatever the working directory is.
        /// </summary>
        private static string LocalizationDir { get { return Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "Localization"); } }

        [Fact]
        public void A_translation_file_beside_the_DLL_overrides_texts_and_skips_nested_values()
        {
            Directory.CreateDirectory(LocalizationDir);
            File.WriteAllText(Path.Combine(LocalizationDir, "xa.json"),
                "\uFEFF{ \"SinPride\": \"Orgueil \\u00e9\", \"ActOrders\": { \"nested\": \"}\" }, \"list\": [1, \"]\"], \"TearsWaiting\": \"\" }");
            try
            {
                LoadQuiet();
                Setting<string>("Language", "Language").Value = "xa";
                Host.Press(KeyCode.U);
                Assert.Equal("(day_pride) Orgueil é\nTown orders\nAn order is ready to hand in", GameHost.LastThought);
            }
            finally { File.Delete(Path.Combine(LocalizationDir, "xa.json")); }
        }

        [Fact]
        public void A_broken_translation_file_is_ignored()
        {
            Directory.CreateDirectory(LocalizationDir);
            // The closing brace is missing, so the file cannot be parsed. The expected result is
            // English text plus a log line naming the language.
            File.WriteAllText(Path.Combine(LocalizationDir, "xb.json"), "{ \"SinPride\": \"Broken\" ");
            try
            {
                LoadQuiet();
                Setting<string>("Language", "Language").Value = "xb";
                Host.Press(KeyCode.U);
                Assert.StartsWith("(day_pride) Pride\n", GameHost.LastThought);
                Assert.Contains("Localization: could not read the file for 'xb'", Log);
            }
            finally { File.Delete(Path.Combine(LocalizationDir, "xb.json")); }
        }
    }
}
