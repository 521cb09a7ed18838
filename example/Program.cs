// The start: loads the plugin into the example host and walks through a day and a new one, the
// week window from each way in, the evening and a new day, printing what the player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace GK2ThoughtfulWeek.Example
{
    public static class Program
    {
        public static void Main()
        {
            var host = new GameHost();
            // The shopping list and the framework are installed before Load, as though loaded
            // beside the plugin.
            var shoppingList = host.InstallShoppingList();
            host.InstallFramework("ru");
            string cfg = Path.Combine(BepInEx.Paths.ConfigPath, "gk2.thoughtfulweek.cfg");
            // Diagnostics is on from the start; the plugin then adds its other settings to the
            // same file.
            File.WriteAllText(cfg, "[Debug]\nDiagnostics = true\n");

            Say("The game loads a save on Pride, 08:00; BepInEx loads the plugin (the GK2 framework and Shopping List beside it)");
            host.Load();
            string[] lines = File.ReadAllLines(cfg);
            // The four lines before "PauseGame = true" are printed along with it; if that line is
            // missing, IndexOf gives -1, Skip(-5) skips nothing, and the first five lines print.
            int at = Array.IndexOf(lines, "PauseGame = true");
            Say("The settings file, " + Path.GetFileName(cfg) + ":\n  " + string.Join("\n  ", lines.Skip(at - 4).Take(5)));
            Say("The framework's menu names it: " + MenuName(host.Plugin, "PauseGame"));

            Say("A few seconds pass (the on-load delay)");
            // About 40 frames, and four game minutes on the clock.
            host.Run(4f);
            Say("HUD plate: " + GameHost.HudPlateText());

            Say("F3 opens the week window");
            host.Press(KeyCode.F3);
            PrintWindow();
            Console.WriteLine("  (game paused: " + MainGame.IsGamePaused + ")");
            Say("The + beside the planks puts them on the Shopping List");
            // onClick.Invoke runs the listeners a click would run.
            GameHost.Button("GK2ThoughtfulWeek_Window", "ShoppingList").onClick.Invoke();
            Console.WriteLine("  (on the list: " + shoppingList.HasTownOrder("vendor_carpenter", "plank") + ", the button shows "
                + GameHost.TextsOf("ShoppingList").FirstOrDefault() + ")");
            Say("The Language setting becomes ru while the window is open");
            // The language is set while the window is open and reset to empty after one frame and
            // a print.
            Setting<string>(host.Plugin, "Language").Value = "ru";
            host.Frame();
            PrintWindow();
            Setting<string>(host.Plugin, "Language").Value = "";
            Say("Escape closes it");
            host.Press(KeyCode.Escape);
            Console.WriteLine("  (window open: " + Open() + ", game paused: " + MainGame.IsGamePaused + ")");

            Say("Other ways in: the pad chord L2+L3, twice");
            host.PadPress(GameKey.LeftTrigger, GameKey.LeftStick);
            Console.WriteLine("  (window open: " + Open() + ")");
            // The second chord is the one that closes the window again.
            host.PadPress(GameKey.LeftTrigger, GameKey.LeftStick);
            Console.WriteLine("  (window open: " + Open() + ")");
            Say("The pad's thought bound to R1 alone, with ExclusivePlain on");
            ((BepInEx.Configuration.ConfigEntry<string>)host.Plugin.Config.First(kv => kv.Key.Section == "Gamepad" && kv.Key.Key == "ThoughtKey").Value).Value = "RightBumper";
            host.PadPress(GameKey.RightBumper);
            // PadPress leaves the gamepad active, so it is switched off here.
            LazyInput.IsGamepadActive = false;
            Say("A click on the HUD plate");
            GameHost.Button("GK2ThoughtfulWeek_HudPlate", "GK2ThoughtfulWeek_HudPlate").onClick.Invoke();
            Console.WriteLine("  (window open: " + Open() + ")");
            host.Press(KeyCode.Escape);
            // The wheel record is a list of dictionaries; the first entry is taken, with label and
            // icon as functions and open as an action.
            var wheel = ((List<Dictionary<string, object>>)AppDomain.CurrentDomain.GetData("gk2kit.wheel.v1"))[0];
            Say("The wheel's entry \"" + ((Func<string>)wheel["label"])() + "\" with icon " + ((Func<Sprite>)wheel["icon"])().name);
            ((Action)wheel["open"])();
            Console.WriteLine("  (window open: " + Open() + ")");
            host.Press(KeyCode.Escape);
            var app = (Dictionary<string, object>)AppDomain.CurrentDomain.GetData("gk2.sydavik.settings.v1");
            var entry = (Dictionary<string, object>)app["gk2.thoughtfulweek"];
            Say("The settings app's entry: " + entry["name"] + " " + entry["version"] + ", its open");
            ((Action)entry["open"])();
            Console.WriteLine("  (window open: " + Open() + ")");
            host.Press(KeyCode.Escape);
            Say("While the settings app captures a shortcut, F3 and U do nothing");
            // A capturing function that always returns true; it is removed again after the two
            // presses.
            app["capturing"] = (Func<bool>)(() => true);
            host.Press(KeyCode.F3);
            host.Press(KeyCode.U);
            Console.WriteLine("  (window open: " + Open() + ", thoughts so far: " + Bubble.Said.Count + ")");
            app.Remove("capturing");
            Say("U: think about today");
            host.Press(KeyCode.U);

            Say("The clock reaches 17:30 on Pride");
            host.SetHour(17.5f);
            // One second of frames lets the plugin react to the new hour.
            host.Run(1f);
            Say("HUD plate: " + GameHost.HudPlateText());

            Say("A new day starts: Lust, 06:00");
            host.NewDay();
            host.Run(1f);
            Say("HUD plate: " + GameHost.HudPlateText());
            host.Unload();
            // Errors while deleting the session folder are ignored.
            try { Directory.Delete(host.Dir, true); } catch { }
        }

        private static bool Open() { return GameHost.Find("GK2ThoughtfulWeek_Window") != null; }

        private static void PrintWindow()
        {
            // Multi-line texts keep the "|" prefix on each of their lines.
            foreach (string text in GameHost.WindowTexts()) Console.WriteLine("  | " + text.Replace("\n", "\n  | "));
        }

        private static BepInEx.Configuration.ConfigEntry<T> Setting<T>(BepInEx.BaseUnityPlugin plugin, string key)
        {
            // Returns the first entry with that key in any section; a wrong T throws on the cast.
            return (BepInEx.Configuration.ConfigEntry<T>)plugin.Config.First(kv => kv.Key.Key == key).Value;
        }

        // A settings menu reads a setting's display name from its attributes, as the framework does.
        private static string MenuName(BepInEx.BaseUnityPlugin plugin, string key)
        {
            // Takes the first tag on the setting's description and reads its DispName field by
            // reflection.
            object attr = plugin.Config.First(kv => kv.Key.Key == key).Value.Description.Tags.First();
            return (string)attr.GetType().GetField("DispName").GetValue(attr);
        }

        private static void Say(string what) { Console.WriteLine(); Console.WriteLine("== " + what); }
    }
}
