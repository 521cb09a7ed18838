/*
 * Covers loading and unloading the plugin. Loading logs the version, adds an entry to the list
 * kept in AppDomain data under gk2kit.wheel.v1, and writes the config with its descriptions.
 * Unloading releases the pad, empties that list and takes its patches off.
 */
using System;
using System.Collections.Generic;
using GK2DayPlanner;
using GK2ThoughtfulWeek.Example;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class LoadTests : PluginTest
    {
        [Fact]
        public void Awake_binds_patches_offers_the_wheel_entry_and_logs_loaded()
        {
            Host.Load();
            Assert.Contains("GK2 Thoughtful Week 0.5.2 loaded", Log);
            // The list is shared through AppDomain data, so it is read back by key and cast to the
            // shape other mods use, a list of string-keyed dictionaries.
            var wheel = (List<Dictionary<string, object>>)AppDomain.CurrentDomain.GetData("gk2kit.wheel.v1");
            Assert.Contains(wheel, e => (string)e["mod"] == "Thoughtful Week" && (string)e["id"] == "week");
            string cfg = System.IO.File.ReadAllText(CfgPath);
            Assert.Contains("## Opens and closes the week panel.", cfg);
            Assert.Contains("ToggleWindow = F3", cfg);
        }

        [Fact]
        public void OnDestroy_takes_back_the_patches_the_wheel_entry_and_the_input_lock()
        {
            LoadQuiet();
            Host.Press(UnityEngine.KeyCode.F3);
            Assert.True(Pad.Owning);
            Host.Unload();
            Assert.False(Pad.Owning);
            var wheel = (List<Dictionary<string, object>>)AppDomain.CurrentDomain.GetData("gk2kit.wheel.v1");
            Assert.Empty(wheel);

            // Wrath evening: a sermon held while the plugin is gone is not credited.
            Host.SetDay(5, 1, 17.5f);
            MainGame.PlayerData.res["sermon_ready"] = 1f;
            // The prayer-finished handler is called directly with sermon_ready set while the
            // plugin is unloaded. Since the reloaded thought still says there is no sermon,
            // nothing recorded that prayer.
            new UIPrayWindowData().OnPrayFinished();
            LoadQuiet();
            Assert.Contains("no sermon yet", GameHost.LastThought);
        }
    }
}
