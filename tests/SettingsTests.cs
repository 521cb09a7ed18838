/*
 * Writes an old-layout config before loading and checks what loading makes of it. Values under old
 * section names move to the numbered sections, and fractional TimeOfDay values become hours. The
 * old sections disappear from the file, and a one-time gamepad migration records itself so it
 * never runs again.
 */
using System.IO;
using BepInEx.Configuration;
using UnityEngine;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class SettingsTests : PluginTest
    {
        [Fact]
        public void Values_saved_under_the_old_sections_are_carried_to_the_new_ones()
        {
            WriteCfg("[Morning]\nEnabled = false\nTimeOfDay = 0.3\n\n[Hotkeys]\nToggleWindow = F4\n\n[Evening]\nTimeOfDay = 0.75\n\n[General]\nLanguage = de\n");
            Host.Load();
            Assert.False(Setting<bool>("1 Morning", "Enabled").Value);
            // TimeOfDay is a fraction of the day, so 0.3 × 24 gives 7.2 hours here and 0.75 × 24
            // gives 18 for the evening.
            Assert.Equal(7.2f, Setting<float>("1 Morning", "Hour").Value, 3);
            Assert.Equal(18f, Setting<float>("2 Evening", "Hour").Value, 3);
            Assert.Equal(KeyCode.F4, Setting<KeyboardShortcut>("3 Week window", "ToggleWindow").Value.MainKey);
            Assert.Equal("de", Setting<string>("Language", "Language").Value);
            string cfg = File.ReadAllText(CfgPath);
            Assert.DoesNotContain("[Morning]", cfg);
            Assert.DoesNotContain("[Hotkeys]", cfg);
        }

        [Fact]
        public void A_new_value_wins_over_the_old_one_and_an_unparsable_fraction_is_dropped()
        {
            // ShowEvents appears in both sections, and the [1 Morning] value wins. TimeOfDay =
            // soon cannot be parsed, so Hour keeps its default of 1.2, yet the key is still
            // removed from the file.
            WriteCfg("[Morning]\nShowEvents = false\nTimeOfDay = soon\n\n[1 Morning]\nShowEvents = true\n");
            Host.Load();
            Assert.True(Setting<bool>("1 Morning", "ShowEvents").Value);
            Assert.Equal(1.2f, Setting<float>("1 Morning", "Hour").Value);
            Assert.DoesNotContain("TimeOfDay", File.ReadAllText(CfgPath));
        }

        [Fact]
        public void The_pad_defaults_of_0_4_0_are_applied_once()
        {
            WriteCfg("[Gamepad]\nWindowKey = None\nExclusivePlain = false\n");
            Host.Load();
            Assert.Equal("LeftTrigger+LeftStick", Setting<string>("Gamepad", "WindowKey").Value);
            Assert.True(Setting<bool>("Gamepad", "ExclusivePlain").Value);
            // The Internal flag marks the migration as done. The reload below shows it no longer
            // overwrites the player's None.
            Assert.True(Setting<bool>("Internal", "PadDefaultsApplied").Value);

            // Once applied, the player's own choice stands.
            Setting<string>("Gamepad", "WindowKey").Value = "None";
            Host.Unload();
            Host.Load();
            Assert.Equal("None", Setting<string>("Gamepad", "WindowKey").Value);
        }
    }
}
