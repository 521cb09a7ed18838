using System;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using UnityEngine;

namespace GK2DayPlanner
{
    // Other installed mods whose behaviour the planner takes into account.
    internal static class OtherMods
    {
        /// <summary>
        /// Starts far in the past so the first read refreshes at once.
        /// </summary>
        static float _checkedAt = -100f;
        static bool _sermon, _resurrection;

        public static bool SermonEveryDay { get { Refresh(); return _sermon; } }
        public static bool ResurrectionEveryDay { get { Refresh(); return _resurrection; } }

        static void Refresh()
        {
            // Re-read at most every five seconds.
            if (Time.unscaledTime - _checkedAt < 5f) return;
            _checkedAt = Time.unscaledTime;
            // A mod matches on its display name or on part of its GUID, both compared in lower
            // case.
            _sermon = Active("sermon every day", "flexibleceremonies");
            _resurrection = Active("resurrect every day", "resurrecteveryday");
        }

        // The mod is "running" when it is present and its every-day switch is on,
        // either defaulting on or turned on by the player.
        static bool Active(string name, string guidPart)
        {
            try
            {
                foreach (PluginInfo info in Chainloader.PluginInfos.Values)
                {
                    BepInPlugin meta = info != null ? info.Metadata : null;
                    if (meta == null) continue;
                    string n = (meta.Name ?? "").ToLowerInvariant();
                    string g = (meta.GUID ?? "").ToLowerInvariant();
                    // Only the first plugin that matches is judged, even if later plugins would
                    // match too.
                    if (n.Contains(name) || g.Contains(guidPart)) return SwitchOn(info.Instance);
                }
            }
            catch { }
            return false;
        }

        static bool _clerkLooked;
        static System.Reflection.MethodInfo _clerkWhyNot;
        static System.Reflection.FieldInfo _clerkEnabled;
        static System.Reflection.PropertyInfo _clerkZombie;
        static bool _clerk;
        static float _clerkAt = -100f;

        public static bool ClerkCollects
        {
            get
            {
                // The answer is cached for five seconds, so reflection and Invoke run at most once
                // per interval.
                if (Time.unscaledTime - _clerkAt < 5f) return _clerk;
                _clerkAt = Time.unscaledTime;
                _clerk = ReadClerk();
                return _clerk;
            }
        }

        static bool ReadClerk()
        {
            // Clerk Desk (gk2.ClerkDesk): its WhyNot answer says whether the clerk
            // collects the order rewards.
            try
            {
                if (!_clerkLooked)
                {
                    _clerkLooked = true;
                    // The lookup happens only once; if the plugin is missing at that first call,
                    // the reflection handles stay null for the rest of the session.
                    if (!Chainloader.PluginInfos.ContainsKey("gk2.ClerkDesk")) return false;
                    System.Type trip = HarmonyLib.AccessTools.TypeByName("ClerkDesk.Trip");
                    if (trip == null) return false;
                    _clerkWhyNot = HarmonyLib.AccessTools.Method(trip, "WhyNot");
                    _clerkEnabled = HarmonyLib.AccessTools.Field(HarmonyLib.AccessTools.TypeByName("ClerkDesk.Plugin"), "Enabled");
                    _clerkZombie = HarmonyLib.AccessTools.Property(HarmonyLib.AccessTools.TypeByName("ClerkDesk.Clerk"), "Zombie");
                    Plugin.Log.LogInfo("Clerk Desk found: its clerk collects finished orders, so our order-board reminders wait for it");
                }
                // Only a parameterless static WhyNot is called; any other signature falls through
                // to the toggle check below.
                if (_clerkWhyNot != null && _clerkWhyNot.GetParameters().Length == 0)
                {
                    string why = _clerkWhyNot.Invoke(null, null) as string;
                    // Only these three answers mean the clerk is not collecting; any other answer,
                    // including null, counts as collecting.
                    bool yes = why != "off" && why != "no_clerk" && why != "tunnel";
                    Diag.Changed("clerk", why + "|" + yes,
                        "Clerk Desk WhyNot = \"" + why + "\": the clerk " + (yes ? "collects the order rewards, so our reward reminders stay quiet" : "does not collect now, our reward reminders may speak"));
                    return yes;
                }
                // An older Clerk Desk without the method: its own toggle and body check.
                BepInEx.Configuration.ConfigEntry<bool> on = _clerkEnabled != null ? _clerkEnabled.GetValue(null) as BepInEx.Configuration.ConfigEntry<bool> : null;
                // All of these must hold: the config entry is present and on, and the Zombie
                // property is present and returns a non-null value.
                return on != null && on.Value && _clerkZombie != null && _clerkZombie.GetValue(null, null) != null;
            }
            catch (Exception e) { Plugin.LogThrottled("Clerk Desk state: " + e.Message); return false; }
        }

        // Whether Keeper's Lantern's controller wheel owns the L3 button.
        static bool _lantern;
        static float _lanternAt = -100f;
        public static bool LanternWheelOnL3
        {
            get
            {
                if (Time.unscaledTime - _lanternAt < 5f) return _lantern;
                _lanternAt = Time.unscaledTime;
                _lantern = ReadLantern();
                Diag.Changed("lantern", _lantern.ToString(),
                    "Keeper's Lantern wheel on L3: " + _lantern.ToString() + " (hub record host " + HubHost() + ")");
                return _lantern;
            }
        }

        // True when the hub record lists any candidates.
        static bool HubPending(System.Collections.IDictionary rec)
        {
            System.Collections.IList cands = rec.Contains("candidates") ? rec["candidates"] as System.Collections.IList : null;
            if (cands == null) return false;
            // Another mod may change this list, so the count is read under the list's own lock.
            lock (cands) { return cands.Count > 0; }   // a live list: snapshot under its own lock
        }

        // The hub record's host, as text for the log.
        static string HubHost()
        {
            try
            {
                System.Collections.IDictionary rec = AppDomain.CurrentDomain.GetData("gk2kit.hub.v1") as System.Collections.IDictionary;
                if (rec == null) return "no record";
                // The record is shared through the AppDomain, so every read takes a lock on it.
                lock (rec)
                {
                    if (rec.Contains("host")) return "\"" + (rec["host"] as string) + "\"";
                    return HubPending(rec) ? "not elected yet (candidates present)" : "no host field";
                }
            }
            catch { return "unreadable"; }
        }

        // The hub record's own wheelOn answer: 1 or 0, or -1 when there is none.
        static int WheelOnFromRecord()
        {
            try
            {
                System.Collections.IDictionary rec = AppDomain.CurrentDomain.GetData("gk2kit.hub.v1") as System.Collections.IDictionary;
                if (rec == null) return -1;
                // Only the value is read under the lock; the delegate is called outside it, so a
                // slow callback cannot hold the record locked.
                object raw; lock (rec) { raw = rec.Contains("wheelOn") ? rec["wheelOn"] : null; }
                var wheelOn = raw as System.Func<bool>;
                if (wheelOn == null) return -1;
                return wheelOn() ? 1 : 0;
            }
            catch { return -1; }
        }

        static bool ReadLantern()
        {
            try
            {
                System.Collections.IDictionary rec = AppDomain.CurrentDomain.GetData("gk2kit.hub.v1") as System.Collections.IDictionary;
                if (rec == null) return false;               // wheel not loaded at all
                // No wheel host: either a host field exists but is empty, or there is no host
                // field and no pending candidates. In both cases the wheel does not own L3.
                lock (rec) { if (rec.Contains("host") ? string.IsNullOrEmpty(rec["host"] as string) : !HubPending(rec)) return false; }
                int inRecord = WheelOnFromRecord();
                // The record's own answer takes priority over the config file.
                if (inRecord >= 0) return inRecord == 1;     // a build that said what its wheel does
                string path = System.IO.Path.Combine(BepInEx.Paths.ConfigPath, "gk2.Hub.cfg");
                if (!System.IO.File.Exists(path)) return true;   // a build that never exposed the choice; the wheel stands
                bool inShortcuts = false;
                foreach (string raw in System.IO.File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    // Section headers switch the scan on only inside [Shortcuts]; the first
                    // ControllerWheel key there decides the answer.
                    if (line.StartsWith("[")) { inShortcuts = line == "[Shortcuts]"; continue; }
                    if (!inShortcuts || !line.StartsWith("ControllerWheel")) continue;
                    int eq = line.IndexOf('=');
                    // Any value other than "false", ignoring case, counts as the wheel being on.
                    if (eq > 0) return !string.Equals(line.Substring(eq + 1).Trim(), "false", StringComparison.OrdinalIgnoreCase);
                }
                return true;                                 // old build, no such setting: the wheel owns L3
            }
            catch (Exception e) { Plugin.LogThrottled("Keeper's Lantern state: " + e.Message); return false; }
        }

        // The first bool setting whose key names any day, every day or all days;
        // a mod without such a setting counts as on.
        static bool SwitchOn(BaseUnityPlugin plugin)
        {
            // A plugin with no instance, or with no matching switch, is treated as on.
            if (plugin == null) return true;
            try
            {
                foreach (var kv in plugin.Config)
                {
                    ConfigEntry<bool> e = kv.Value as ConfigEntry<bool>;
                    if (e == null) continue;
                    // Spaces are removed and case is lowered, so keys such as "Every Day" and
                    // "everyDay" both match.
                    string key = kv.Key.Key.ToLowerInvariant().Replace(" ", "");
                    if (key.Contains("anyday") || key.Contains("everyday") || key.Contains("alldays"))
                        return e.Value;
                }
            }
            catch { }
            return true;
        }
    }
}
