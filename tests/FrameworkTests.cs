/*
 * Checks the labels the framework's configuration menu shows for the settings. With a framework
 * language set, names and descriptions come from it; without one they stay English. PauseGame
 * fetches the single ConfigurationManagerAttributes tag on the PauseGame setting in "3 Week
 * window". The localized test also reads the json files written to the plugin's localization
 * folder.
 */
using System.IO;
using System.Linq;
using GK2DayPlanner;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class FrameworkTests : PluginTest
    {
        private ConfigurationManagerAttributes PauseGame()
        {
            return Setting<bool>("3 Week window", "PauseGame").Description.Tags.OfType<ConfigurationManagerAttributes>().Single();
        }

        [Fact]
        public void The_frameworks_menu_gets_the_settings_and_the_section_names_in_its_language()
        {
            Host.InstallFramework("ru");
            SetStatic(typeof(FwText), "_idx", -2);          // a fresh run reads the language anew
            Host.Load();
            Assert.Equal("Ставить игру на паузу", PauseGame().DispName);
            Assert.StartsWith("Пока открыто окно недели", PauseGame().Description);

            string dir = GK2.Framework.FrameworkLocalization.GetLocalizationDirectory(Plugin.Guid);
            // Eleven json files are expected in that folder. ru.json must hold six keys with the
            // "sections." prefix, among them the Russian name of the week window section.
            Assert.Equal(11, Directory.GetFiles(dir, "*.json").Length);
            JObject ru = JObject.Parse(File.ReadAllText(Path.Combine(dir, "ru.json")));
            Assert.Equal("Окно недели", (string)ru["sections.3 Week window"]);
            Assert.Equal(6, ru.Properties().Count(p => p.Name.StartsWith("sections.")));
            Assert.Contains(Plugin.Guid, GK2.Framework.FrameworkLocalization.Reloaded);
        }

        [Fact]
        public void Without_a_framework_language_the_names_stay_English()
        {
            Host.InstallFramework(null);
            SetStatic(typeof(FwText), "_idx", -2);
            Host.Load();
            Assert.Equal("Pause the game", PauseGame().DispName);
            // The expected order 998 is written as 1000 - 2, and IsAdvanced is left unset, so it
            // reads as null.
            Assert.Equal(1000 - 2, PauseGame().Order);
            Assert.Null(PauseGame().IsAdvanced);
        }
    }
}
