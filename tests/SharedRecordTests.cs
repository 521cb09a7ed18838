/*
 * Reads back what the plugin publishes through AppDomain data. The wheel entry's label and icon
 * are functions evaluated on each call, so they follow the Language setting and today's sprite.
 * The settings-app record holds this plugin's name, version and ConfigFile under its Guid.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using GK2DayPlanner;
using LazyBearTechnology;
using UnityEngine;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class SharedRecordTests : PluginTest
    {
        [Fact]
        public void The_wheel_entry_has_a_translated_label_and_todays_portrait_else_the_notebook()
        {
            LoadQuiet();
            var entry = ((List<Dictionary<string, object>>)AppDomain.CurrentDomain.GetData("gk2kit.wheel.v1"))[0];
            Assert.Equal("Open the week", ((Func<string>)entry["label"])());
            Setting<string>("Language", "Language").Value = "de";
            Assert.Equal("Woche öffnen", ((Func<string>)entry["label"])());
            var icon = (Func<Sprite>)entry["icon"];
            Assert.Equal("day_pride", icon().name);
            var sprites = LazySingletonSO<EasySpritesCollection>.Instance.sprites;
            // Destroying day_pride and removing it from the shared sprite collection makes the
            // next icon call fall back to i_notebook.
            UnityEngine.Object.Destroy(sprites["day_pride"]);
            sprites.Remove("day_pride");
            Assert.Equal("i_notebook", icon().name);
        }

        [Fact]
        public void The_settings_app_record_holds_this_mods_entry_and_Diag_reports_it()
        {
            WriteCfg("[1 Morning]\nOnLoad = false\n\n[Debug]\nDiagnostics = true\n");
            // Diag keeps _started in a static, so it is cleared to make Diag report at this load
            // as at a fresh start. The config turns Diagnostics on and OnLoad off.
            SetStatic(typeof(Diag), "_started", false);     // a fresh run reports at its start
            Host.Load();
            var record = (Dictionary<string, object>)AppDomain.CurrentDomain.GetData("gk2.sydavik.settings.v1");
            var entry = (Dictionary<string, object>)record[Plugin.Guid];
            Assert.Equal("GK2 Thoughtful Week", entry["name"]);
            Assert.Equal("0.5.2", entry["version"]);
            Assert.Same(Host.Plugin.Config, (ConfigFile)entry["config"]);
            Assert.Contains("published at start: gk2.sydavik.settings.v1 published, 1 fields (gk2.thoughtfulweek); wheel entry Thoughtful Week/week in the list", Log);
        }
    }
}
