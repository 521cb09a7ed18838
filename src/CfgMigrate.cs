using System;
using System.Collections.Generic;

using System.Reflection;
using BepInEx;
using BepInEx.Configuration;

namespace GK2DayPlanner
{
    // The settings file is divided by the time of day. Entries that were saved under
    // their old sections sit in the file's orphan list. They are moved to their new
    // section and key there, before the new entries are bound. The old time-of-day
    // fractions become hours. The list is read by reflection.
    internal static class CfgMigrate
    {
        /// <summary>
        /// Must run before the new entries are bound, so that binding picks up the carried values.
        /// Each step catches its own failure, so one bad entry does not stop the rest.
        /// </summary>
        public static void Run(ConfigFile cfg)
        {
            // Morning settings.
            foreach (string key in new[] { "Enabled", "OnLoad", "OpenPanel", "ShowEvents",
                                           "ShowOrders", "OnlyWhenSomethingToDo" })
                Carry(cfg, "Morning", key, "1 Morning", key);
            Carry(cfg, "Hotkeys", "ThoughtKey", "1 Morning", "ThoughtKey");

            // Evening settings.
            foreach (string key in new[] { "Enabled", "Sermon", "Resurrection", "Orders",
                                           "PrMachine", "Battle", "Tears" })
                Carry(cfg, "Evening", key, "2 Evening", key);

            // The Week window.
            Carry(cfg, "Hotkeys", "ToggleWindow", "3 Week window", "ToggleWindow");
            Carry(cfg, "Window", "Scale", "3 Week window", "Scale");
            Carry(cfg, "Window", "PauseGame", "3 Week window", "PauseGame");

            // The key stays the same and only its section moves.
            Carry(cfg, "General", "Language", "Language", "Language");

            // The old fraction-of-a-day times become hours.
            Hours(cfg, "Morning", "TimeOfDay", "1 Morning", "Hour");
            Hours(cfg, "Evening", "TimeOfDay", "2 Evening", "Hour");
        }

        // Moves an old time-of-day fraction to its new name as hours:
        // 0.25 is 6 and 0.75 is 18.
        private static void Hours(ConfigFile cfg, string oldSection, string oldKey, string newSection, string newKey)
        {
            try
            {
                var orphans = Orphans(cfg);
                var od = new ConfigDefinition(oldSection, oldKey);
                var nd = new ConfigDefinition(newSection, newKey);
                // Nothing is done when the orphan list cannot be reached or the old entry was
                // never saved.
                if (orphans == null || !orphans.TryGetValue(od, out var raw)) return;
                // A value already saved under the new key wins. A value that does not parse writes
                // nothing, so the new entry falls back to its default. Example: "0.3" becomes 7.2.
                if (!orphans.ContainsKey(nd) &&
                    float.TryParse(raw, System.Globalization.NumberStyles.Float,
                                   System.Globalization.CultureInfo.InvariantCulture, out var value))
                    orphans[nd] = (value * 24f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                // The old entry is removed in every case, so it is not kept as an orphan again.
                orphans.Remove(od);
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("Settings: could not carry " + oldSection + "." + oldKey + " over: " + e.Message);
            }
        }

        private static void Carry(ConfigFile cfg, string oldSection, string oldKey, string newSection, string newKey)
        {
            try
            {
                var od = new ConfigDefinition(oldSection, oldKey);
                var nd = new ConfigDefinition(newSection, newKey);
                var orphans = Orphans(cfg);
                if (orphans != null && orphans.TryGetValue(od, out var value))
                {
                    // A value already saved under the new name is kept over the old one.
                    if (!orphans.ContainsKey(nd)) orphans[nd] = value;
                    orphans.Remove(od);
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("Settings: could not carry " + oldSection + "." + oldKey + " over: " + e.Message);
            }
        }

        /// <summary>
        /// The property is looked up by name and may be non-public. Null comes back when it is
        /// absent or of another type, and callers then do nothing.
        /// </summary>
        private static Dictionary<ConfigDefinition, string> Orphans(ConfigFile cfg)
        {
            var p = typeof(ConfigFile).GetProperty("OrphanedEntries", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return p == null ? null : p.GetValue(cfg, null) as Dictionary<ConfigDefinition, string>;
        }

        // Removes a definition from the orphan list.
        private static void Drop(ConfigFile cfg, string section, string key)
        {
            try
            {
                var orphans = Orphans(cfg);
                if (orphans != null) orphans.Remove(new ConfigDefinition(section, key));
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("Settings: could not drop " + section + "." + key + ": " + e.Message);
            }
        }
    }
}
