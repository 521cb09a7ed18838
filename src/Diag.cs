/*
 * Writes diagnostic log lines about loaded BepInEx plugins and about shared records kept in
 * AppDomain data slots, but only while the Debug/Diagnostics setting is on. Bind must run first,
 * since On reads the bound entry. Start logs the plugin list and a first records report once.
 * Tick, called repeatedly, schedules a second report ten real seconds after the game enters its
 * in-game state. Log, Once and Changed share state under one lock: the last line written, the keys
 * already logged, and the last value seen per key, so repeated calls stay quiet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace GK2DayPlanner
{
    /// <summary>The diagnostics setting: log lines about the other mods of the family and the shared records.</summary>
    internal static class Diag
    {
        private const string Tag = "[Diag] ";
        /// <summary>
        /// Real seconds Tick waits after the game enters InGame before the second Records report.
        /// </summary>
        private const float RecheckAfter = 10f;
        internal static ConfigEntry<bool> Setting;
        private static string[] _ownKeys = new string[0]; // this mod's own records, for the report afterwards
        private static string _wheelMod, _wheelId;        // this mod's own entry in gk2kit.wheel.v1
        /// <summary>
        /// The full tagged line Log wrote last; only the immediately previous line is suppressed,
        /// so A, B, A writes all three.
        /// </summary>
        private static string _last;
        /// <summary>
        /// _started makes Start run only once; _wasIn is the in-game state seen by the previous
        /// Tick.
        /// </summary>
        private static bool _started, _wasIn;
        /// <summary>
        /// realtimeSinceStartup at which Tick reports again; zero means no report is pending.
        /// </summary>
        private static float _due;
        /// <summary>
        /// GUIDs that Plugins reports as loaded or not loaded, matched ignoring case.
        /// </summary>
        private static readonly string[] Others = { "gk2.ZombieChores", "gk2.StockLimits", "gk2.Almanac", "gk2.BuildTools", "gk2.StorageAccess", "gk2.ClerkDesk", "gk2.ReporterDesk", "gk2.ZombieCare", "gk2.UnofficialPatch", "gk2.SmartBags", "gk2.SealedDepths", "gk2.NoSleepNoTomorrow", "gk2.CarouselVeterans", "gk2.SortedChests", "gk2.KeyboardComfort", "gk2.BattleComfort" };
        /// <summary>
        /// Guards _last, Seen and Values, which Log, Once, Changed, Reset and Forget all touch.
        /// </summary>
        private static readonly object Gate = new object();
        private static readonly HashSet<string> Seen = new HashSet<string>();
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        internal static void Bind(ConfigFile cfg)
        {
            Setting = cfg.Bind("Debug", "Diagnostics", false, ConfigManagerDescriptions.CreateDescription("Writes \"[Diag]\" lines to the log: which of the other mods are loaded, which shared records exist, and the decisions this mod takes next to them. Never every frame. Meant for a compatibility test.", "Diagnostic log", 90, true));
        }

        internal static bool On
        {
            // False before Bind has run, and also if reading the value throws, so callers never
            // need their own guard.
            get { try { return Setting != null && Setting.Value; } catch { return false; } }
        }

        internal static void Own(string[] recordKeys, string wheelMod, string wheelId)
        {
            // A null list becomes empty so that the loop in Published still runs; a null wheelMod
            // makes Published skip the wheel check.
            _ownKeys = recordKeys ?? new string[0];
            _wheelMod = wheelMod;
            _wheelId = wheelId;
        }

        /// <summary>Writes a line, unless it repeats the last one.</summary>
        internal static void Log(string text)
        {
            if (!On || text == null) return;
            string line = Tag + text;
            lock (Gate)
            {
                if (line == _last) return;
                _last = line;
            }
            // Any failure of the logger is swallowed so that diagnostics cannot break the caller.
            try { Plugin.Log.LogInfo(line); } catch { }
        }

        /// <summary>Writes a line once per key.</summary>
        internal static void Once(string key, string text)
        {
            if (!On) return;
            // HashSet.Add returns false for a key already present, so each key logs at most once
            // until Reset or Forget clears it; the key stays marked even if Log then drops the
            // line as a repeat.
            lock (Gate) { if (!Seen.Add(key)) return; }
            Log(text);
        }

        /// <summary>Writes a line when the key's value differs from the last one seen.</summary>
        internal static void Changed(string key, string value, string text)
        {
            if (!On) return;
            lock (Gate)
            {
                string old;
                // The first call for a key always logs; after that, only a new value does:
                // ("a","1") logs, ("a","1") again is skipped, ("a","2") logs.
                if (Values.TryGetValue(key, out old) && old == value) return;
                Values[key] = value;
            }
            Log(text);
        }

        /// <summary>
        /// Clears both per-key memories so the next Once or Changed for this key logs again;
        /// returns whether a value had been stored, and does nothing while diagnostics is off.
        /// </summary>
        internal static bool Reset(string key)
        {
            if (!On) return false;
            lock (Gate)
            {
                bool had = Values.Remove(key);
                Seen.Remove(key);
                return had;
            }
        }

        /// <summary>
        /// Runs even when diagnostics is off, unlike Reset.
        /// </summary>
        internal static void Forget(string prefix)
        {
            lock (Gate)
            {
                // Keys are collected first because removing entries while enumerating Values.Keys
                // would throw.
                var gone = new List<string>();
                foreach (string k in Values.Keys)
                    if (k.StartsWith(prefix, StringComparison.Ordinal)) gone.Add(k);
                foreach (string k in gone) Values.Remove(k);
                Seen.RemoveWhere(k => k.StartsWith(prefix, StringComparison.Ordinal));
            }
        }

        internal static string DescribeRect(Rect r)
        {
            // Each coordinate is rounded to one decimal, e.g. 12.345 becomes 12.3.
            return "x " + Math.Round(r.x, 1) + " y " + Math.Round(r.y, 1) +
                   " w " + Math.Round(r.width, 1) + " h " + Math.Round(r.height, 1);
        }

        internal static string VersionOf(string guid)
        {
            try
            {
                string version;
                // Null both when the GUID is not found and when the lookup throws; a found plugin
                // whose version cannot be read gives "?".
                return Find(Chainloader.PluginInfos, guid, out version) ? version : null;
            }
            catch { return null; }
        }

        internal static string Presence(string label, string guid)
        {
            string version = VersionOf(guid);
            if (version != null) return label + " " + version + " is loaded";
            return label + " is not loaded";
        }

        internal static void Start()
        {
            if (_started) return;
            // Set before the On check, so a first call made while diagnostics is off means no
            // start report later, even if the setting is then switched on.
            _started = true;
            if (!On) return;
            Plugins();
            Records("at start");
        }

        /// <summary>Reads the records again a while after a game has loaded.</summary>
        internal static void Tick()
        {
            if (!On) return;
            try
            {
                MainGame game = MainGame.Instance;
                bool inGame = game != null && game.gameState == MainGame.GameState.InGame;
                // Entering the game sets the deadline and leaving cancels it: a load at realtime
                // 100 gives a report at the first Tick at or after 110.
                if (inGame && !_wasIn) { _wasIn = true; _due = Time.realtimeSinceStartup + RecheckAfter; }
                else if (!inGame && _wasIn) { _wasIn = false; _due = 0f; }
                if (_due > 0f && Time.realtimeSinceStartup >= _due)
                {
                    // Cleared before reporting, so there is one report per entry into the game.
                    _due = 0f;
                    Records("10 s after the game loaded");
                }
            }
            catch { }
        }

        private static void Plugins()
        {
            try
            {
                var infos = Chainloader.PluginInfos;
                var loaded = new List<string>();
                var missing = new List<string>();
                // Collects the family GUIDs so the second loop can leave them, and this mod's own
                // GUID, out of the "other plugins" line.
                var family = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string guid in Others)
                {
                    family.Add(guid);
                    string version;
                    if (Find(infos, guid, out version)) loaded.Add(guid + " " + version);
                    else missing.Add(guid);
                }
                var others = new List<string>();
                foreach (KeyValuePair<string, BepInEx.PluginInfo> kv in infos)
                {
                    if (family.Contains(kv.Key) || kv.Key.Equals(Plugin.Guid, StringComparison.OrdinalIgnoreCase)) continue;
                    string version = "?";
                    // A plugin whose version cannot be read is still listed, with "?".
                    try { version = kv.Value.Metadata.Version.ToString(); } catch { }
                    others.Add(kv.Key + " " + version);
                }
                Log(Name() + " plugins loaded: " + (loaded.Count == 0 ? "none of the other family's" : string.Join(", ", loaded.ToArray())) +
                    " | not loaded: " + (missing.Count == 0 ? "none" : string.Join(", ", missing.ToArray())));
                Log(Name() + " other plugins: " + (others.Count == 0 ? "none" : string.Join(", ", others.ToArray())));
            }
            catch (Exception e)
            {
                Log(Name() + " plugin list failed: " + e.Message);
            }
        }

        /// <summary>
        /// A linear scan rather than a keyed lookup, so that the match ignores case; a match whose
        /// metadata throws still returns true, with "?".
        /// </summary>
        private static bool Find(IDictionary<string, BepInEx.PluginInfo> infos, string guid, out string version)
        {
            version = "";
            foreach (KeyValuePair<string, BepInEx.PluginInfo> kv in infos)
            {
                if (!kv.Key.Equals(guid, StringComparison.OrdinalIgnoreCase)) continue;
                try { version = kv.Value.Metadata.Version.ToString(); } catch { version = "?"; }
                return true;
            }
            return false;
        }

        private static string Name() { return "[" + Plugin.Guid + " " + Plugin.Version + "]"; }

        internal static void Records(string when)
        {
            if (!On) return;
            try
            {
                var sb = new StringBuilder();
                sb.Append(Name()).Append(" records ").Append(when).Append(": ");
                sb.Append("jobs.v1 ").Append(Jobs()).Append(" | ");
                sb.Append("zombieChores.v1 ").Append(ZombieChores()).Append(" | ");
                sb.Append("stockLimits.v1 ").Append(StockLimits()).Append(" | ");
                sb.Append("wheel.v1 ").Append(Wheel()).Append(" | ");
                sb.Append("hub.v1 ").Append(Hub());
                Log(sb.ToString());
                // A second line reports this mod's own records, as registered through Own.
                Log(Name() + " published " + when + ": " + Published());
            }
            catch (Exception e)
            {
                Log(Name() + " records failed: " + e.Message);
            }
        }

        private static object Get(string key)
        {
            // An unset slot gives null, and so does a failing read, so each reader treats both as
            // "absent".
            try { return AppDomain.CurrentDomain.GetData(key); } catch { return null; }
        }

        /// <summary>The shared job records, counted by owner.</summary>
        private static string Jobs()
        {
            var value = Get("gk2kit.jobs.v1");
            if (value == null) return "absent";
            var d = value as IDictionary;
            if (d == null) return "present, unexpected type " + value.GetType().Name;
            var byOwner = new SortedDictionary<string, int>();
            int n;
            // Holds a lock on the dictionary instance itself while counting and enumerating it.
            lock (d)
            {
                n = d.Count;
                // The owner is the part of the value before its ':'.
                foreach (DictionaryEntry entry in d)
                {
                    string v = entry.Value as string ?? "?";
                    int i = v.IndexOf(':');
                    // The owner is the text before the first ':' when that is past index 0, else
                    // the whole value: "abc:7" counts under "abc", while "abc" or ":7" count as
                    // themselves, and non-strings count as "?".
                    string owner = i > 0 ? v.Substring(0, i) : v;
                    int c; byOwner.TryGetValue(owner, out c); byOwner[owner] = c + 1;
                }
            }
            var list = new List<string>();
            foreach (var kv in byOwner) list.Add(kv.Key + " " + kv.Value);
            return "present, " + n + " held" + (list.Count > 0 ? " (" + string.Join(", ", list.ToArray()) + ")" : "");
        }

        /// <summary>The shared zombie chores record: its on() and chores() answers and its fields.</summary>
        private static string ZombieChores()
        {
            var value = Get("gk2kit.zombieChores.v1");
            if (value == null) return "absent";
            var d = value as IDictionary<string, object>;
            if (d == null) return "present, unexpected type " + value.GetType().Name;
            Func<bool> on = null;
            Func<string[]> chores = null;
            string keys;
            lock (d)
            {
                // Only the keys and the two delegates are copied under the lock; the delegates are
                // called after it is released, so their code never runs while the dictionary is
                // held.
                keys = string.Join(",", new List<string>(d.Keys).ToArray());
                object o;
                if (d.TryGetValue("on", out o)) on = o as Func<bool>;
                if (d.TryGetValue("chores", out o)) chores = o as Func<string[]>;
            }
            string onText = "no on()", choresText = "no chores()";
            // An exception from a delegate is reported by its type name instead of ending the
            // whole report.
            if (on != null) { try { onText = "on=" + on(); } catch (Exception e) { onText = "on() threw " + e.GetType().Name; } }
            if (chores != null)
            {
                try { var c = chores(); choresText = c == null ? "chores()=null" : "chores=[" + string.Join(",", c) + "]"; }
                catch (Exception e) { choresText = "chores() threw " + e.GetType().Name; }
            }
            return "present, " + onText + ", " + choresText + " (fields " + keys + ")";
        }

        /// <summary>The shared stock limits record and its fields.</summary>
        private static string StockLimits()
        {
            var value = Get("gk2kit.stockLimits.v1");
            if (value == null) return "absent";
            var d = value as IDictionary<string, object>;
            if (d == null) return "present, unexpected type " + value.GetType().Name;
            lock (d) { return "present (fields " + string.Join(",", new List<string>(d.Keys).ToArray()) + ")"; }
        }

        /// <summary>The shared wheel list: every entry's mod and id.</summary>
        private static string Wheel()
        {
            var value = Get("gk2kit.wheel.v1");
            if (value == null) return "absent";
            var l = value as IList;
            if (l == null) return "present, unexpected type " + value.GetType().Name;
            var ids = new List<string>();
            lock (l)
            {
                foreach (var e in l)
                {
                    var d = e as IDictionary<string, object>;
                    // Entries that are not dictionaries show as "?", and a missing or non-string
                    // mod or id shows as "?" on its side of the slash.
                    if (d == null) { ids.Add("?"); continue; }
                    object m, i;
                    d.TryGetValue("mod", out m);
                    d.TryGetValue("id", out i);
                    ids.Add((m as string ?? "?") + "/" + (i as string ?? "?"));
                }
            }
            return ids.Count + " entries" + (ids.Count > 0 ? " (" + string.Join(", ", ids.ToArray()) + ")" : "");
        }

        private static string Hub()
        {
            var value = Get("gk2kit.hub.v1");
            if (value == null) return "absent";
            var d = value as IDictionary<string, object>;
            if (d == null) return "present, unexpected type " + value.GetType().Name;
            object h = null;
            lock (d) { d.TryGetValue("host", out h); }
            var host = h as string;
            // A missing or non-string host prints "(none)", while an empty string is shown quoted
            // with "none left".
            return "present, host " + (host == null ? "(none)" : host.Length == 0 ? "\"\" (none left)" : host);
        }

        /// <summary>This mod's own side of it: is our record still there, and are we still standing in the menu?</summary>
        private static string Published()
        {
            var bits = new List<string>();
            foreach (var k in _ownKeys)
            {
                object v = Get(k);
                var d = v as IDictionary<string, object>;
                // Three outcomes per key: no slot, a slot of some other type (named), or a
                // dictionary with its field count and names.
                if (v == null) bits.Add(k + " not published");
                else if (d == null) bits.Add(k + " published (" + v.GetType().Name + ")");
                else { lock (d) bits.Add(k + " published, " + d.Count + " fields (" + string.Join(",", new List<string>(d.Keys).ToArray()) + ")"); }
            }
            if (_wheelMod != null)
            {
                bool ours = false;
                var l = Get("gk2kit.wheel.v1") as IList;
                // The entry counts as ours only when both its mod and its id equal the values
                // given to Own.
                if (l != null) { lock (l) { foreach (var e in l) { var me = e as IDictionary<string, object>; object m, i; if (me != null && me.TryGetValue("mod", out m) && me.TryGetValue("id", out i) && _wheelMod.Equals(m as string) && _wheelId.Equals(i as string)) { ours = true; break; } } } }
                bits.Add("wheel entry " + _wheelMod + "/" + _wheelId + (ours ? " in the list" : " NOT in the list"));
            }
            // "nothing" when Own gave no record keys and no wheel mod.
            return bits.Count == 0 ? "nothing" : string.Join("; ", bits.ToArray());
        }
    }
}
