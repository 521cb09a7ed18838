using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using LazyBearTechnology;

namespace GK2DayPlanner
{
    /// <summary>
    /// Checks the day table against the loaded game's data, once a run, a few
    /// milliseconds a frame: the days' numbers, the game's texts that name each
    /// activity's day, the day-bound logics and the switches they open, the
    /// quests' HUD day reveals and day-locked replies, and the quests, objects
    /// and zones the gates read. Each difference is a warning in the log.
    /// </summary>
    internal static class WeekCheck
    {
        /// <summary>
        /// Set before the scan starts, so a scan that fails or throws is not retried in the same
        /// process.
        /// </summary>
        private static bool _done;

        /// <summary>activity key, its day, and a game text that names that day</summary>
        private static readonly string[][] Texts = {
            new[] {"ActOrders",         "day_pride",    "tut_commerce_day"},
            new[] {"ActSermon",         "day_wrath",    "tut_sermons_day"},
            new[] {"ActResurrection",   "day_envy",     "tut_resurrection_day"},
            new[] {"ActShip",           "day_lust",     "35_port_pop_new_people_4"},
            new[] {"ActPrMachine",      "day_gluttony", "tut_pr_machine_charge"},
            new[] {"ActBattle",         "day_sloth",    "battle_planer_other_day"},
            new[] {"ActTears",          "day_envy",     "quest_closed_63_swamp_goddess_speak_d"},
            new[] {"ActNewPeople",      "day_lust",     "tut_town_houses"},
            new[] {"ActLooters",        "day_lust",     "34_port_looters_keys_7"},
            new[] {"ActCorpses",        "day_wrath",    "51_crossroad_fixed_delivery_6"},
        };

        /// <summary>activity key, its day, and the switch a day-bound logic opens on it</summary>
        private static readonly string[][] Switches = {
            new[] {"ActOrders",       "day_pride", "chalk_board_enabled"},
            new[] {"ActSermon",       "day_wrath", "sermon_ready"},
            new[] {"ActBattle",       "day_sloth", "battle_ready"},
            new[] {"ActResurrection", "day_envy",  "resurrection_has_power"},
        };

        /// <summary>Day-bound logics the table already knows</summary>
        private static readonly HashSet<string> KnownLogic = new HashSet<string> {
            "reset_town_vendors", "clear_town_palettes",
            "enable_chalk_board", "disable_chalk_board",
            "sermon_ready", "sermon_lock",
            "battle_ready", "battle_lock",
            "finish_panic_reduction_machine_craft", "restore_power_switch_energy",
            "day_envy_storm_start", "day_envy_storm_end",
        };

        /// <summary>quest id -> the day it reveals on the HUD</summary>
        private static readonly Dictionary<string, string> KnownReveal = new Dictionary<string, string> {
            {"0_tut_resurrect_start",        "day_envy"},
            {"19_base_ceremony_sermon",      "day_wrath"},
            {"15_guards_fightback_win",      "day_sloth"},
            {"15_guards_fightback_win_demo", "day_sloth"},
            {"76_astrologer_press_ceremony", "day_gluttony"},
            {"35_port_pop_new_people",       "day_lust"},
            {"58_port_supplies_order",       "day_pride"},
        };

        /// <summary>Quests whose reply is locked to one day.</summary>
        private static readonly Dictionary<string, string> KnownDayReplies = new Dictionary<string, string> {
            {"68_port_concert_start", "day_lust"},
            {"125_astrologer_third_buy", "day_lust"},
        };

        /// <summary>a logic's switch write: SetPPar("x", 1)</summary>
        private static readonly Regex SetSwitch = new Regex(@"SetPPar\(\s*""([^""]+)""\s*,\s*1\s*\)");

        /// <summary>a quest's HUD day reveal</summary>
        private static readonly Regex Reveal = new Regex(@"UnlockHudDaySprite\(\s*""([^""]+)""\s*\)");

        /// <summary>a day id inside a game text</summary>
        private static readonly Regex DayId = new Regex(@"day_(pride|lust|gluttony|envy|wrath|sloth)\b");

        private static IEnumerator<bool> _run;

        /// <summary>
        /// Time budget per call; the scan yields once per logic and per quest, so one frame
        /// overruns by at most one item.
        /// </summary>
        private const long StepMs = 2L;

        public static void TryRun()
        {
            // While a scan is in progress each call advances it; once done, calls do nothing.
            if (_run != null)
                Step();
            else if (!_done)
                Start();
        }

        private static void Start()
        {
            GameBalance gb;
            try { gb = GameBalance.Me; }
            catch { return; }
            // Start returns without setting _done, so it simply tries again on a later call until
            // the balance data is loaded.
            if (gb == null || gb.gameLogicsDefs == null || gb.gameLogicsDefs.Count == 0)
                return;
            // Wait until the game's texts are loaded too.
            if (GameApi.L("tut_sermons_day") == null)
                return;
            // Set before the first Step, so an exception inside it still leaves the check
            // finished.
            _done = true;
            _run = Run(gb).GetEnumerator();
            Step();
        }

        private static void Step()
        {
            var sw = Stopwatch.StartNew();
            try
            {
                // A step stops when its budget is used up or the enumerator ends; _run is then
                // cleared so TryRun stops stepping.
                while (sw.ElapsedMilliseconds < StepMs)
                    if (!_run.MoveNext()) { _run = null; break; }
            }
            catch (Exception e)
            {
                // A throw ends the whole check, and the summary line is never logged.
                _run = null;
                Plugin.Log.LogWarning("Week check failed: " + e.Message);
            }
        }

        private static int _checks, _bad;

        private static IEnumerable<bool> Run(GameBalance gb)
        {
            // The counters are static, so they are reset here; they are only meaningful for the
            // one scan in progress.
            _checks = _bad = 0;

            var ownDay = new Dictionary<int, string>();
            foreach (string d in Week.AllDayIds())
            {
                int n = Orders.DayNumberOf(d);
                // Day numbers must be 1 to Length and unique, because NextDay and the switch check
                // depend on that numbering.
                Expect(n >= 1 && n <= Week.Length, "day " + d + " has no place in the week (" + n + ")");
                string earlier;
                // When a number repeats, the first day that had it keeps it, so each clash is
                // reported only once per later day.
                if (ownDay.TryGetValue(n, out earlier)) Expect(false, "days " + earlier + " and " + d + " share number " + n);
                else ownDay[n] = d;
            }
            Expect(Orders.Week().Count == Week.Length, "the game's week has " + Orders.Week().Count + " days, not " + Week.Length);
            foreach (var e in Week.Entries())
                Expect(Orders.DayNumberOf(e.Key) >= 1, "the table's day " + e.Key + " (" + e.Value + ") is not a day of the game");

            foreach (string[] t in Texts)
            {
                // This checks that the Texts list and the planner's own table agree before the
                // game text is compared with either.
                Expect(Week.DayOf(t[0]) == t[1], t[0] + ": the table says " + Week.DayOf(t[0]) + ", this check expects " + t[1]);
                string text = GameApi.L(t[2]);
                if (text == null) { Expect(false, t[0] + ": the game's text " + t[2] + " is gone"); continue; }
                var dayIds = new List<string>();
                // m.Value is the whole match (for example "day_envy"), deduplicated so the message
                // lists each day once.
                foreach (Match m in DayId.Matches(text))
                    if (!dayIds.Contains(m.Value)) dayIds.Add(m.Value);
                // A text that names several days passes if any of them is the expected day.
                if (dayIds.Count == 0) Expect(false, t[0] + ": the game's text " + t[2] + " no longer names a day: \"" + Short(text) + "\"");
                else Expect(dayIds.Contains(t[1]), t[0] + ": the table says " + t[1] + ", the game's text " + t[2] + " says " + string.Join("/", dayIds.ToArray()));
            }

            // Where every day-bound logic opens a switch: a logic at the very end of
            // its day (0.9 or later) opens it for the next day.
            var opens = new Dictionary<string, string>();
            foreach (GameLogicDef def in gb.gameLogicsDefs)
            {
                // One yield per logic definition is the unit of work that Step times.
                yield return true;
                // Logics without a dayNumber are not day-bound and are skipped entirely.
                if (def == null || string.IsNullOrEmpty(def.dayNumber)) continue;
                if (!KnownLogic.Contains(def.id))
                    Expect(false, "the game has new day-bound logic the table doesn't know: " + def.id + " on " + def.dayNumber
                        + " at " + def.dayTime.ToString("0.00") + " (" + Exprs(def.execExpressions) + ")");
                if (def.execExpressions != null)
                    foreach (var x in def.execExpressions)
                    {
                        string raw = Raw(x);
                        if (raw == null) continue;
                        // If several logics open the same switch, the last one in list order
                        // decides its day.
                        foreach (Match m in SetSwitch.Matches(raw))
                            opens[m.Groups[1].Value] = def.dayTime >= 0.9f ? NextDay(def.dayNumber) : def.dayNumber;
                    }
            }
            foreach (string[] s in Switches)
            {
                string at;
                if (!opens.TryGetValue(s[2], out at)) { Expect(false, s[0] + ": no day-bound logic sets " + s[2] + " any more"); continue; }
                // This passes only if the game, this check's list and the planner's table all name
                // the same day.
                Expect(at == s[1] && Week.DayOf(s[0]) == at,
                    s[0] + ": the table says " + Week.DayOf(s[0]) + ", the game opens " + s[2] + " on " + at);
            }

            // Each quest's HUD day reveals and day-locked replies, against what is known.
            var revealed = new HashSet<string>();
            foreach (QuestDef q in gb.questDefs)
            {
                // One yield per quest, like the logic loop above.
                yield return true;
                if (q == null) continue;
                foreach (string day in Reveals(q))
                {
                    revealed.Add(day);
                    string earlier;
                    // A reveal from an unlisted quest is treated as a possible new weekly event
                    // and is always a warning.
                    if (!KnownReveal.TryGetValue(q.id, out earlier)) Expect(false, "quest " + q.id + " now reveals " + day + " on the HUD (new weekly event?)");
                    else Expect(earlier == day, "quest " + q.id + " reveals " + day + ", it used to reveal " + earlier);
                }
                List<QuestPhraseRequirement> phrases = q.finishCheck != null ? q.finishCheck.phraseReqs : null;
                if (phrases != null)
                    foreach (QuestPhraseRequirement rq in phrases)
                        if (rq != null && !string.IsNullOrEmpty(rq.dayNumber))
                        {
                            string earlier;
                            // Only finish-check phrase requirements are read; other day-locked
                            // conditions are not looked at.
                            if (!KnownDayReplies.TryGetValue(q.id, out earlier)) Expect(false, "quest " + q.id + " has a reply locked to " + rq.dayNumber + " (new weekly event?)");
                            else Expect(earlier == rq.dayNumber, "quest " + q.id + "'s reply is locked to " + rq.dayNumber + ", it used to be " + earlier);
                        }
            }
            // This checks only the main rows, because extras have no HUD reveal of their own.
            foreach (KeyValuePair<string, string> e in Week.MainEntries())
                Expect(revealed.Contains(e.Value), e.Key + ": no quest reveals " + e.Value + " on the HUD any more");

            // The quests, objects and zones the gates read.
            foreach (string qid in new[] { "34_port_looters_book", "51_crossroad_fixed_corpse_delivery", "35_port_pop_new_people", "63_swamp_goddess_speak" })
                Expect(Exists<QuestDef>(gb, qid), "quest " + qid + " (a gate of the table) is gone");
            // One machine id stands in for the prefix match that Knowledge uses.
            foreach (string wid in new[] { "goddess_tears", "npc_goddess_statue", "panic_reduction_machine_1" })
                Expect(Exists<WGODef>(gb, wid), "object " + wid + " (a gate of the table) is gone");
            foreach (string z in new[] { "church", "warehouse", "warehouse_cellar" })
                Expect(Exists<WorldZoneDef>(gb, z), "zone " + z + " (a gate of the table) is gone");
            // Either resurrection zone id is enough, matching the two ids that the Resurrection
            // gate accepts.
            Expect(Exists<WorldZoneDef>(gb, "resurrection") || Exists<WorldZoneDef>(gb, "resurrection_area"), "the resurrection zone (a gate of the table) is gone");

            // The counts include the checks that passed, so the summary shows how much was
            // compared.
            if (_bad == 0) Plugin.Log.LogInfo("Week check: the week table matches the game's data (" + _checks + " checks)");
            else Plugin.Log.LogWarning("Week check: " + _bad + " of " + _checks + " checks differ from the game's data; reminders for those days may be wrong");
        }

        private static void Expect(bool ok, string what)
        {
            _checks++;
            if (ok) return;
            _bad++;
            Plugin.Log.LogWarning("Week check: " + what);
        }

        private static IEnumerable<string> Reveals(QuestDef q)
        {
            // Both the start and the finish expressions can carry a HUD reveal.
            var lists = new[] { q.execExpressionsStart, q.execExpressionsFinish };
            foreach (var list in lists)
                if (list != null)
                    foreach (LazyExpression x in list)
                    {
                        string raw = Raw(x);
                        if (raw == null) continue;
                        foreach (Match m in Reveal.Matches(raw))
                            yield return m.Groups[1].Value;
                    }
        }

        private static string NextDay(string dayId)
        {
            int n = Orders.DayNumberOf(dayId);
            // An unknown day maps to itself, so its logic counts as opening on its own day.
            if (n < 1) return dayId;
            // Wraps the week: with Length 6, day 6 gives 6 % 6 + 1 = 1 and day 2 gives 3.
            int next = n % Week.Length + 1;
            foreach (string d in Week.AllDayIds())
                if (Orders.DayNumberOf(d) == next) return d;
            // If no day has the next number, the day itself is kept rather than null.
            return dayId;
        }

        private static bool Exists<T>(GameBalance gb, string id) where T : BalanceBaseObject
        {
            // A lookup that throws counts as missing, so it becomes a warning instead of aborting
            // the scan.
            try { return ((GameBalanceBase)gb).GetDataOrNull<T>(id) != null; }
            catch { return false; }
        }

        /// <summary>
        /// A null result means the expression text could not be read, and callers skip that
        /// expression.
        /// </summary>
        private static string Raw(LazyExpression x) { try { return x != null ? x.GetRawExpressionString() : null; } catch { return null; } }

        private static string Exprs(List<LazyExpression> list)
        {
            var parts = new List<string>();
            if (list != null) foreach (var x in list) { string raw = Raw(x); if (!string.IsNullOrEmpty(raw)) parts.Add(raw.Replace("\n", " ")); }
            return string.Join("; ", parts.ToArray());
        }

        private static string Short(string s)
        {
            s = s.Replace("\n", " ");
            // Cuts to 120 characters plus "...", so a long game text stays on one readable log
            // line.
            return s.Length > 120 ? s.Substring(0, 120) + "..." : s;
        }
    }
}
