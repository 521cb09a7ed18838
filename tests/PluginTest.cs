using System;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using GK2DayPlanner;
using GK2ThoughtfulWeek.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GK2ThoughtfulWeek.Tests
{
    // Each test starts the plugin as the host does, in a fresh game world; the plugin's
    // static state lives for the process, as in the game, so tests run one after another.
    public abstract class PluginTest : IDisposable
    {
        protected readonly GameHost Host;
        private readonly StringWriter _out = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        protected PluginTest()
        {
            // Caches that last a few seconds of real time start afresh.
            Time.unscaledTime += 30f;
            Time.realtimeSinceStartup += 30f;
            GamePause.Release();
            Evening.Reset();
            Console.SetOut(_out);
            Host = new GameHost();
        }

        public void Dispose()
        {
            GamePause.Release();
            Host.Unload();
            Console.SetOut(_console);
            try { Directory.Delete(Host.Dir, true); } catch { }
        }

        protected string Log { get { return _out.ToString(); } }
        protected string CfgPath { get { return Path.Combine(BepInEx.Paths.ConfigPath, Plugin.Guid + ".cfg"); } }
        protected void WriteCfg(string text) { File.WriteAllText(CfgPath, text); }

        protected ConfigEntry<T> Setting<T>(string section, string key)
        {
            return (ConfigEntry<T>)Host.Plugin.Config.First(kv => kv.Key.Section == section && kv.Key.Key == key).Value;
        }

        // Loads with the on-load thought off, so a test sees only the thoughts it asks for.
        protected void LoadQuiet()
        {
            WriteCfg("[1 Morning]\nOnLoad = false\n");
            Host.Load();
            Host.Run(0.5f);
        }

        protected static bool WindowOpen { get { return GameHost.Find("GK2ThoughtfulWeek_Window") != null; } }
        protected static string WindowText { get { return string.Join("\n", GameHost.WindowTexts()); } }

        // Sets the field of a static class, as a fresh start of the game would have it.
        protected static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, value);
        }
    }
}
