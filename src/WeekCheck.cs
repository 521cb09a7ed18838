/*
 * Compares the planner's fixed week against the game's loaded balance data and texts, logging a
 * warning for each difference and a summary at the end. TryRun waits until both the balance data
 * and the texts are present, then wraps Run's iterator in _run; each later TryRun call steps it
 * for about two milliseconds. Run checks the day numbering, the day named in selected game texts,
 * the day on which each day-bound logic opens a switch, each quest's HUD and map day reveals and
 * day-locked replies, and whether the quests, objects and zones the gates read still exist. Every
 * check goes through Expect, which counts it and logs a failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace GK2DayPlanner
{
    // Every day token, day icon and switch this mod copied from the game is compared against its data at startup;
    // when it differs, the log names what and where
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
        // activity key, day id, key of the game's own text that names it (its day is compared against the table first, then against this text)
        private static readonly string[][] Texts =
        {
            new[] { "ActOrders", "day_pride", "tut_commerce_day" },
            new[] { "ActSermon", "day_wrath", "tut_sermons_day" },
            new[] { "ActResurrection", "day_envy", "tut_resurrection_day" },
            new[] { "ActShip", "day_lust", "35_port_pop_new_people_4" },
            new[] { "ActPrMachine", "day_gluttony", "tut_pr_machine_charge" },
            new[] { "ActBattle", "day_sloth", "battle_planer_other_day" },
            new[] { "ActTears", "day_envy", "quest_closed_63_swamp_goddess_speak_d" },
            new[] { "ActNewPeople", "day_lust", "tut_town_houses" },
            new[] { "ActLooters", "day_lust", "34_port_looters_keys_7" },
            new[] { "ActCorpses", "day_wrath", "51_crossroad_fixed_delivery_6" }
        };

        /// <summary>activity key, its day, and the switch a day-bound logic opens on it</summary>
        // activity key, the day it is meant to be open on, the switch the game's day-bound logic sets for it
        private static readonly string[][] Switches =
        {
            new[] { "ActOrders", "day_pride", "chalk_board_enabled" },
            new[] { "ActSermon", "day_wrath", "sermon_ready" },
            new[] { "ActBattle", "day_sloth", "battle_ready" },
            new[] { "ActResurrection", "day_envy", "resurrection_has_power" }
        };

        /// <summary>Day-bound logics the table already knows</summary>
        // day-bound logic entries known to the table: any other is named in the log
        private static readonly HashSet<string> KnownLogic = new HashSet<string>
        {
            "reset_town_vendors", "clear_town_palettes",
            "enable_chalk_board", "disable_chalk_board",
            "sermon_ready", "sermon_lock",
            "battle_ready", "battle_lock",
            "finish_panic_reduction_machine_craft", "restore_power_switch_energy",
            "day_envy_storm_start", "day_envy_storm_end"
        };

        /// <summary>quest id -> the day it reveals on the HUD</summary>
        // HUD day icons: quest id → day it reveals
        private static readonly Dictionary<string, string> KnownReveal = new Dictionary<string, string>
        {
            { "0_tut_resurrect_start", "day_envy" },
            { "19_base_ceremony_sermon", "day_wrath" },
            { "15_guards_fightback_win", "day_sloth" },
            { "15_guards_fightback_win_demo", "day_sloth" },
            { "76_astrologer_press_ceremony", "day_gluttony" },
            { "35_port_pop_new_people", "day_lust" },
            { "58_port_supplies_order", "day_pride" }
        };

        // map day icons: quest id → icon it reveals
        private static readonly Dictionary<string, string> KnownMapIcon = new Dictionary<string, string>
        {
            { "0_tut_resurrect_start", "day_envy_morgue" },
            { "19_base_ceremony_sermon", "day_wrath_church" },
            { "76_astrologer_press_ceremony", "day_gluttony" },
            { "35_port_pop_new_people", "day_lust" },
            { "58_port_supplies_order", "day_pride" }
        };

        /// <summary>Quests whose reply is locked to one day.</summary>
        // quests whose replies are locked to a day: quest id → day
        private static readonly Dictionary<string, string> KnownDayReplies = new Dictionary<string, string>
        {
            { "68_port_concert_start", "day_lust" },
            { "125_astrologer_third_buy", "day_lust" }
        };

        /// <summary>a logic's switch write: SetPPar("x", 1)</summary>
        private static readonly Regex SetSwitch = new Regex("SetPPar\\(\\s*\"([^\"]+)\"\\s*,\\s*1\\s*\\)");
        /// <summary>a quest's HUD day reveal</summary>
        private static readonly Regex Reveal = new Regex("UnlockHudDaySprite\\(\\s*\"([^\"]+)\"\\s*\\)");
        /// <summary>
        /// Like Reveal, but for the map's day icon. Group 1 is the icon name, which can carry a
        /// suffix, as in day_envy_morgue.
        /// </summary>
        private static readonly Regex MapIcon = new Regex("UnlockMapDayIcon\\(\\s*\"([^\"]+)\"\\s*\\)");
        /// <summary>a day id inside a game text</summary>
        private static readonly Regex DayId = new Regex("day_(pride|lust|gluttony|envy|wrath|sloth)\\b");

        // the whole check's enumerator, stepped from the frame loop in slices
        private static IEnumerator<bool> _run;

        /// <summary>
        /// Meant to be called repeatedly. A call starts the scan only when the game data is ready
        /// and no scan has run yet in this process.
        /// </summary>
        public static void TryRun()
        {
            // While a scan is in progress each call advances it; once done, calls do nothing.
            if (_run != null)
            {
                Step();
                return;
            }
            if (_done)
            {
                return;
            }
            GameBalance gb;
            try
            {
                // GameBalance.Me can throw before the game has loaded its data; such a call just
                // returns, and a later call tries again.
                gb = GameBalance.Me;
            }
            catch
            {
                return;
            }
            // Start returns without setting _done, so it simply tries again on a later call until
            // the balance data is loaded.
            if (gb == null || gb.gameLogicsDefs == null || gb.gameLogicsDefs.Count == 0)
            {
                return;
            }
            // Wait until the game's texts are loaded too.
            if (GameApi.L("tut_sermons_day") == null) // texts not loaded yet; try again later
            {
                return;
            }
            // Set before the first Step, so an exception inside it still leaves the check
            // finished.
            _done = true;
            // Creating the enumerator runs none of Run's body; the first MoveNext inside Step
            // does.
            _run = Run(gb).GetEnumerator();
            Step();
        }

        /// <summary>
        /// Shared by every Step call and restarted at the start of each, so each call measures only
        /// its own slice.
        /// </summary>
        private static readonly Stopwatch _stepTimer = new Stopwatch();
        /// <summary>
        /// Time budget per call; the scan yields once per logic and per quest, so one frame
        /// overruns by at most one item.
        /// </summary>
        private const long StepMs = 2; // per-frame slice

        private static void Step()
        {
            _stepTimer.Restart();
            try
            {
                // A step stops when its budget is used up or the enumerator ends; _run is then
                // cleared so TryRun stops stepping.
                while (_stepTimer.ElapsedMilliseconds < StepMs)
                {
                    // Each MoveNext runs Run up to its next yield. The checks before the first
                    // yield, and those after the last one, each run inside a single MoveNext.
                    if (!_run.MoveNext())
                    {
                        _run = null;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // A throw ends the whole check, and the summary line is never logged.
                _run = null;
                Plugin.Log.LogWarning("Week check failed: " + e.Message);
            }
        }

        /// <summary>
        /// Number of Expect calls in the current scan, passed or not.
        /// </summary>
        private static int _checks;
        /// <summary>
        /// Number of failed Expect calls; zero selects the info summary instead of the warning.
        /// </summary>
        private static int _bad;

        /// <summary>
        /// Yields true once per logic and once per quest so Step can pause between them; the
        /// yielded value itself is never read.
        /// </summary>
        private static IEnumerable<bool> Run(GameBalance gb)
        {
            // The counters are static, so they are reset here; they are only meaningful for the
            // one scan in progress.
            _checks = 0;
            _bad = 0;
            // the week is six distinct days numbered 1 to 6: a collision or a gap would point people at the wrong day
            Dictionary<int, string> seen = new Dictionary<int, string>();
            foreach (string id in Week.AllDayIds())
            {
                // A number below 1 is what NextDay and the table check treat as not a day of the
                // week, so it fails the range check here too.
                int number = Orders.DayNumberOf(id);
                // Day numbers must be 1 to Length and unique, because NextDay and the switch check
                // depend on that numbering.
                Expect(number >= 1 && number <= Week.Length, "day " + id + " has no place in the week (" + number + ")");
                string other;
                // When a number repeats, the first day that had it keeps it, so each clash is
                // reported only once per later day.
                if (seen.TryGetValue(number, out other))
                {
                    Expect(false, "days " + other + " and " + id + " share number " + number);
                }
                else
                {
                    seen[number] = id;
                }
            }
            // A week of five or seven days fails this check even if every day number is unique.
            Expect(Orders.Week().Count == Week.Length, "the game's week has " + Orders.Week().Count + " days, not " + Week.Length);
            foreach (KeyValuePair<string, string> e in Week.Entries())
            {
                // Entries pairs are (day, key), so e.Key is the day id here; extras are checked as
                // well as main rows.
                Expect(Orders.DayNumberOf(e.Key) >= 1, "the table's day " + e.Key + " (" + e.Value + ") is not a day of the game");
            }

            foreach (string[] row in Texts)
            {
                // This checks that the Texts list and the planner's own table agree before the
                // game text is compared with either.
                Expect(Week.DayOf(row[0]) == row[1], row[0] + ": the table says " + Week.DayOf(row[0]) + ", this check expects " + row[1]);
                // GameApi.L gives null for a key the game does not have, the same signal TryRun
                // uses to wait for texts.
                string text = GameApi.L(row[2]);
                if (text == null)
                {
                    Expect(false, row[0] + ": the game's text " + row[2] + " is gone");
                    continue;
                }
                List<string> named = new List<string>();
                // m.Value is the whole match (for example "day_envy"), deduplicated so the message
                // lists each day once.
                foreach (Match m in DayId.Matches(text))
                {
                    if (!named.Contains(m.Value))
                    {
                        named.Add(m.Value);
                    }
                }
                // A text with no day id fails once, with a shortened copy of the text in the
                // message, and its row is not compared further.
                if (named.Count == 0)
                {
                    Expect(false, row[0] + ": the game's text " + row[2] + " no longer names a day: \"" + Short(text) + "\"");
                    continue;
                }
                // A text that names several days passes if any of them is the expected day.
                Expect(named.Contains(row[1]), row[0] + ": the table says " + row[1] + ", the game's text " + row[2] + " says " + string.Join("/", named.ToArray()));
            }

            // Where every day-bound logic opens a switch: a logic at the very end of
            // its day (0.9 or later) opens it for the next day.
            Dictionary<string, string> opens = new Dictionary<string, string>();
            // opens maps each switch name to the day it opens on, after the end-of-day rule is
            // applied.
            foreach (GameLogicDef d in gb.gameLogicsDefs)
            {
                // One yield per logic definition is the unit of work that Step times.
                yield return true;
                // Logics without a dayNumber are not day-bound and are skipped entirely.
                if (d == null || string.IsNullOrEmpty(d.dayNumber))
                {
                    continue;
                }
                // A day-bound logic whose id is not in KnownLogic is logged with its day, time and
                // expressions, but its switches are still recorded below.
                if (!KnownLogic.Contains(d.id))
                {
                    Expect(false, "the game has new day-bound logic the table doesn't know: " + d.id + " on "
                        + d.dayNumber + " at " + d.dayTime.ToString("0.00") + " (" + Exprs(d.execExpressions) + ")");
                }
                if (d.execExpressions == null)
                {
                    continue;
                }
                // Example: a logic on day_envy at dayTime 0.95 whose expression is SetPPar("x", 1)
                // records x as opening on the day after day_envy; at 0.5 it would record day_envy
                // itself.
                foreach (LazyExpression x in d.execExpressions)
                {
                    // An unreadable expression gives null and is skipped.
                    string raw = Raw(x);
                    if (raw == null)
                    {
                        continue;
                    }
                    // If several logics open the same switch, the last one in list order
                    // decides its day.
                    foreach (Match m in SetSwitch.Matches(raw))
                    {
                        // logic that runs at the very end of a day opens the switch for the next day
                        opens[m.Groups[1].Value] = d.dayTime >= 0.9f ? NextDay(d.dayNumber) : d.dayNumber;
                    }
                }
            }
            // Each Switches row names a switch and the day it should open on. The row fails if no
            // logic sets that switch, or if the day differs from either list.
            foreach (string[] row in Switches)
            {
                string day;
                // row[2] is the switch name, compared with the names SetSwitch captured.
                if (!opens.TryGetValue(row[2], out day))
                {
                    Expect(false, row[0] + ": no day-bound logic sets " + row[2] + " any more");
                    continue;
                }
                // This passes only if the game, this check's list and the planner's table all name
                // the same day.
                Expect(day == row[1] && Week.DayOf(row[0]) == day, row[0] + ": the table says " + Week.DayOf(row[0]) + ", the game opens " + row[2] + " on " + day);
            }

            // Each quest's HUD day reveals and day-locked replies, against what is known.
            HashSet<string> revealed = new HashSet<string>();
            // Each quest is read for map icons, then HUD reveals, then day-locked replies.
            foreach (QuestDef qd in gb.questDefs)
            {
                // One yield per quest, like the logic loop above.
                yield return true;
                if (qd == null)
                {
                    continue;
                }
                // map day icons
                foreach (string day in Reveals(qd, MapIcon))
                {
                    // A listed quest must reveal the same icon it is listed with; an unlisted
                    // quest always warns.
                    string known;
                    if (!KnownMapIcon.TryGetValue(qd.id, out known))
                    {
                        Expect(false, "quest " + qd.id + " now reveals the map's day icon " + day + " (new weekly event?)");
                    }
                    else
                    {
                        Expect(known == day, "quest " + qd.id + " reveals the map's day icon " + day + ", it used to reveal " + known);
                    }
                }
                foreach (string day in Reveals(qd, Reveal))
                {
                    // Days are collected from every quest, listed or not, for the MainEntries
                    // check after this loop.
                    revealed.Add(day);
                    // A reveal from an unlisted quest is treated as a possible new weekly event
                    // and is always a warning.
                    string known;
                    if (!KnownReveal.TryGetValue(qd.id, out known))
                    {
                        Expect(false, "quest " + qd.id + " now reveals " + day + " on the HUD (new weekly event?)");
                    }
                    else
                    {
                        Expect(known == day, "quest " + qd.id + " reveals " + day + ", it used to reveal " + known);
                    }
                }
                // replies locked to a day
                List<QuestPhraseRequirement> asks = qd.finishCheck != null ? qd.finishCheck.phraseReqs : null;
                if (asks != null)
                {
                    foreach (QuestPhraseRequirement req in asks)
                    {
                        if (req == null || string.IsNullOrEmpty(req.dayNumber))
                        {
                            // Only finish-check phrase requirements are read; other day-locked
                            // conditions are not looked at.
                            continue;
                        }
                        string known;
                        // The lookup is by quest id, so a quest with several day-locked replies
                        // compares each one against the same listed day.
                        if (!KnownDayReplies.TryGetValue(qd.id, out known))
                        {
                            Expect(false, "quest " + qd.id + " has a reply locked to " + req.dayNumber + " (new weekly event?)");
                        }
                        else
                        {
                            Expect(known == req.dayNumber, "quest " + qd.id + "'s reply is locked to " + req.dayNumber + ", it used to be " + known);
                        }
                    }
                }
            }
            // This checks only the main rows, because extras have no HUD reveal of their own.
            foreach (KeyValuePair<string, string> e in Week.MainEntries())
            {
                // Passes if any quest, listed or not, reveals the day; e.Key is the activity key
                // and appears only in the message.
                Expect(revealed.Contains(e.Value), e.Key + ": no quest reveals " + e.Value + " on the HUD any more");
            }

            // gates the mod reads from quests and world objects: gone ones silently disable a line
            foreach (string id in new[] { Week.LootersQuest, Week.CorpsesQuest, Week.NewPeopleQuest, Week.GoddessQuest })
            {
                // Exists looks each id up in the balance data as a QuestDef.
                Expect(Exists<QuestDef>(gb, id), "quest " + id + " (a gate of the table) is gone");
            }
            // One machine id stands in for the prefix match that Knowledge uses.
            foreach (string id in new[] { Week.TearsWgo, Week.GoddessWgo, WorldFacts.PrMachinePrefix + "_1" })
            {
                // These are checked as WGODef entries in the balance data, not as objects placed
                // in the save.
                Expect(Exists<WGODef>(gb, id), "object " + id + " (a gate of the table) is gone");
            }
            foreach (string id in new[] { "church", "warehouse", "warehouse_cellar" })
            {
                Expect(Exists<WorldZoneDef>(gb, id), "zone " + id + " (a gate of the table) is gone");
            }
            // the morgue zone goes by either name
            // Either resurrection zone id is enough, matching the two ids that the Resurrection
            // gate accepts.
            Expect(Exists<WorldZoneDef>(gb, "resurrection") || Exists<WorldZoneDef>(gb, "resurrection_area"), "the resurrection zone (a gate of the table) is gone");

            // The counts include the checks that passed, so the summary shows how much was
            // compared.
            if (_bad == 0)
            {
                Plugin.Log.LogInfo("Week check: the week table matches the game's data (" + _checks + " checks)");
            }
            else
            {
                Plugin.Log.LogWarning("Week check: " + _bad + " of " + _checks + " checks differ from the game's data; reminders for those days may be wrong");
            }
        }

        /// <summary>
        /// Every call counts as a check, including the ones that pass false directly, so _checks
        /// also counts missing texts, logics and switches.
        /// </summary>
        private static void Expect(bool ok, string what)
        {
            _checks++;
            if (ok)
            {
                return;
            }
            _bad++;
            // Each failure gets its own log line, with the same prefix as the summary so they can
            // be found together.
            Plugin.Log.LogWarning("Week check: " + what);
        }

        /// <summary>
        /// Yields the captured argument of every match. A quest can yield the same day more than
        /// once if several of its expressions reveal it.
        /// </summary>
        private static IEnumerable<string> Reveals(QuestDef q, Regex what)
        {
            // Both the start and the finish expressions can carry a HUD reveal.
            List<LazyExpression>[] lists = { q.execExpressionsStart, q.execExpressionsFinish };
            // Start expressions are read before finish expressions.
            foreach (List<LazyExpression> list in lists)
            {
                if (list == null)
                {
                    continue;
                }
                foreach (LazyExpression x in list)
                {
                    string raw = Raw(x);
                    if (raw == null)
                    {
                        continue;
                    }
                    foreach (Match m in what.Matches(raw))
                    {
                        yield return m.Groups[1].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a day id into the id of the day numbered one higher, wrapping after the last day.
        /// </summary>
        private static string NextDay(string dayId)
        {
            int number = Orders.DayNumberOf(dayId);
            // An unknown day maps to itself, so its logic counts as opening on its own day.
            if (number < 1) // not a day of the week
            {
                return dayId;
            }
            // Wraps the week: with Length 6, day 6 gives 6 % 6 + 1 = 1 and day 2 gives 3.
            int next = number % Week.Length + 1;
            // Searches AllDayIds for the id that carries that number.
            foreach (string id in Week.AllDayIds())
            {
                if (Orders.DayNumberOf(id) == next)
                {
                    return id;
                }
            }
            // If no day has the next number, the day itself is kept rather than null.
            return dayId;
        }

        private static bool Exists<T>(GameBalance gb, string id) where T : LazyBearTechnology.BalanceBaseObject
        {
            // A lookup that throws counts as missing, so it becomes a warning instead of aborting
            // the scan.
            try
            {
                // A null result from GetDataOrNull means the id is absent from that type's data.
                return gb.GetDataOrNull<T>(id) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null result means the expression text could not be read, and callers skip that
        /// expression.
        /// </summary>
        private static string Raw(LazyExpression x)
        {
            try
            {
                return x != null ? x.GetRawExpressionString() : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Joins every readable, non-empty expression with "; " for the unknown-logic warning; a
        /// null or empty list gives an empty string.
        /// </summary>
        private static string Exprs(List<LazyExpression> list)
        {
            List<string> items = new List<string>();
            if (list != null)
            {
                foreach (LazyExpression x in list)
                {
                    string raw = Raw(x);
                    if (!string.IsNullOrEmpty(raw))
                    {
                        // Newlines inside an expression are flattened so the warning stays on one
                        // line.
                        items.Add(raw.Replace("\n", " "));
                    }
                }
            }
            return string.Join("; ", items.ToArray());
        }

        /// <summary>
        /// Only called after the null check on the game's text, so s is never null here.
        /// </summary>
        private static string Short(string s)
        {
            s = s.Replace("\n", " ");
            // Cuts to 120 characters plus "...", so a long game text stays on one readable log
            // line.
            return s.Length > 120 ? s.Substring(0, 120) + "..." : s;
        }
    }
}
