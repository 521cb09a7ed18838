// The start: loads the plugin into the example host and walks through a morning, the week
// window, an evening and a new day, printing what the player would see.
using System;
using UnityEngine;

namespace GK2ThoughtfulWeek.Example
{
    public static class Program
    {
        public static void Main()
        {
            var host = new GameHost();
            host.InstallShoppingList();
            Say("The game loads a save on Pride, 08:00; BepInEx loads the plugin");
            host.Load();
            Say("A few seconds pass (the on-load delay)");
            host.Run(4f);
            Say("HUD plate: " + GameHost.HudPlateText());

            Say("F3 opens the week window");
            host.Press(KeyCode.F3);
            foreach (string text in GameHost.WindowTexts()) Console.WriteLine("  | " + text.Replace("\n", "\n  | "));
            Console.WriteLine("  (game paused: " + MainGame.IsGamePaused + ")");
            Say("Escape closes it");
            host.Press(KeyCode.Escape);
            Console.WriteLine("  (window open: " + (GameHost.Find("GK2ThoughtfulWeek_Window") != null) + ", game paused: " + MainGame.IsGamePaused + ")");

            Say("The clock reaches 17:30 on Pride");
            host.SetHour(17.5f);
            host.Run(1f);
            Say("HUD plate: " + GameHost.HudPlateText());

            Say("A new day starts: Lust, 06:00");
            host.NewDay();
            host.Run(1f);
            Say("HUD plate: " + GameHost.HudPlateText());
            host.Unload();
            try { System.IO.Directory.Delete(host.Dir, true); } catch { }
        }

        private static void Say(string what) { Console.WriteLine(); Console.WriteLine("== " + what); }
    }
}
