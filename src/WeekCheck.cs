using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace GK2DayPlanner
{
    // Every day token, day icon and switch this mod copied from the game is compared against its data at startup;
    // when it differs, the log names what and where
    internal static class WeekCheck
    {
        private static bool _done;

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

        // activity key, the day it is meant to be open on, the switch the game's day-bound logic sets for it
        private static readonly string[][] Switches =
        {
            new[] { "ActOrders", "day_pride", "chalk_board_enabled" },
            new[] { "ActSermon", "day_wrath", "sermon_ready" },
            new[] { "ActBattle", "day_sloth", "battle_ready" },
            new[] { "ActResurrection", "day_envy", "resurrection_has_power" }
        };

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

        // quests whose replies are locked to a day: quest id → day
        private static readonly Dictionary<string, string> KnownDayReplies = new Dictionary<string, string>
        {
            { "68_port_concert_start", "day_lust" },
            { "125_astrologer_third_buy", "day_lust" }
        };

        private static readonly Regex SetSwitch = new Regex("SetPPar\\(\\s*\"([^\"]+)\"\\s*,\\s*1\\s*\\)");
        private static readonly Regex Reveal = new Regex("UnlockHudDaySprite\\(\\s*\"([^\"]+)\"\\s*\\)");
        private static readonly Regex MapIcon = new Regex("UnlockMapDayIcon\\(\\s*\"([^\"]+)\"\\s*\\)");
        private static readonly Regex DayId = new Regex("day_(pride|lust|gluttony|envy|wrath|sloth)\\b");

        // the whole check's enumerator, stepped from the frame loop in slices
        private static IEnumerator<bool> _run;

        public static void TryRun()
        {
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
                gb = GameBalance.Me;
            }
            catch
            {
                return;
            }
            if (gb == null || gb.gameLogicsDefs == null || gb.gameLogicsDefs.Count == 0)
            {
                return;
            }
            if (GameApi.L("tut_sermons_day") == null) // texts not loaded yet; try again later
            {
                return;
            }
            _done = true;
            _run = Run(gb).GetEnumerator();
            Step();
        }

        private static readonly Stopwatch _stepTimer = new Stopwatch();
        private const long StepMs = 2; // per-frame slice

        private static void Step()
        {
            _stepTimer.Restart();
            try
            {
                while (_stepTimer.ElapsedMilliseconds < StepMs)
                {
                    if (!_run.MoveNext())
                    {
                        _run = null;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                _run = null;
                Plugin.Log.LogWarning("Week check failed: " + e.Message);
            }
        }

        private static int _checks;
        private static int _bad;

        private static IEnumerable<bool> Run(GameBalance gb)
        {
            _checks = 0;
            _bad = 0;
            // the week is six distinct days numbered 1 to 6: a collision or a gap would point people at the wrong day
            Dictionary<int, string> seen = new Dictionary<int, string>();
            foreach (string id in Week.AllDayIds())
            {
                int number = Orders.DayNumberOf(id);
                Expect(number >= 1 && number <= Week.Length, "day " + id + " has no place in the week (" + number + ")");
                string other;
                if (seen.TryGetValue(number, out other))
                {
                    Expect(false, "days " + other + " and " + id + " share number " + number);
                }
                else
                {
                    seen[number] = id;
                }
            }
            Expect(Orders.Week().Count == Week.Length, "the game's week has " + Orders.Week().Count + " days, not " + Week.Length);
            foreach (KeyValuePair<string, string> e in Week.Entries())
            {
                Expect(Orders.DayNumberOf(e.Key) >= 1, "the table's day " + e.Key + " (" + e.Value + ") is not a day of the game");
            }

            foreach (string[] row in Texts)
            {
                Expect(Week.DayOf(row[0]) == row[1], row[0] + ": the table says " + Week.DayOf(row[0]) + ", this check expects " + row[1]);
                string text = GameApi.L(row[2]);
                if (text == null)
                {
                    Expect(false, row[0] + ": the game's text " + row[2] + " is gone");
                    continue;
                }
                List<string> named = new List<string>();
                foreach (Match m in DayId.Matches(text))
                {
                    if (!named.Contains(m.Value))
                    {
                        named.Add(m.Value);
                    }
                }
                if (named.Count == 0)
                {
                    Expect(false, row[0] + ": the game's text " + row[2] + " no longer names a day: \"" + Short(text) + "\"");
                    continue;
                }
                Expect(named.Contains(row[1]), row[0] + ": the table says " + row[1] + ", the game's text " + row[2] + " says " + string.Join("/", named.ToArray()));
            }

            Dictionary<string, string> opens = new Dictionary<string, string>();
            foreach (GameLogicDef d in gb.gameLogicsDefs)
            {
                yield return true;
                if (d == null || string.IsNullOrEmpty(d.dayNumber))
                {
                    continue;
                }
                if (!KnownLogic.Contains(d.id))
                {
                    Expect(false, "the game has new day-bound logic the table doesn't know: " + d.id + " on "
                        + d.dayNumber + " at " + d.dayTime.ToString("0.00") + " (" + Exprs(d.execExpressions) + ")");
                }
                if (d.execExpressions == null)
                {
                    continue;
                }
                foreach (LazyExpression x in d.execExpressions)
                {
                    string raw = Raw(x);
                    if (raw == null)
                    {
                        continue;
                    }
                    foreach (Match m in SetSwitch.Matches(raw))
                    {
                        // logic that runs at the very end of a day opens the switch for the next day
                        opens[m.Groups[1].Value] = d.dayTime >= 0.9f ? NextDay(d.dayNumber) : d.dayNumber;
                    }
                }
            }
            foreach (string[] row in Switches)
            {
                string day;
                if (!opens.TryGetValue(row[2], out day))
                {
                    Expect(false, row[0] + ": no day-bound logic sets " + row[2] + " any more");
                    continue;
                }
                Expect(day == row[1] && Week.DayOf(row[0]) == day, row[0] + ": the table says " + Week.DayOf(row[0]) + ", the game opens " + row[2] + " on " + day);
            }

            HashSet<string> revealed = new HashSet<string>();
            foreach (QuestDef qd in gb.questDefs)
            {
                yield return true;
                if (qd == null)
                {
                    continue;
                }
                // map day icons
                foreach (string day in Reveals(qd, MapIcon))
                {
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
                    revealed.Add(day);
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
                            continue;
                        }
                        string known;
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
            foreach (KeyValuePair<string, string> e in Week.MainEntries())
            {
                Expect(revealed.Contains(e.Value), e.Key + ": no quest reveals " + e.Value + " on the HUD any more");
            }

            // gates the mod reads from quests and world objects: gone ones silently disable a line
            foreach (string id in new[] { Week.LootersQuest, Week.CorpsesQuest, Week.NewPeopleQuest, Week.GoddessQuest })
            {
                Expect(Exists<QuestDef>(gb, id), "quest " + id + " (a gate of the table) is gone");
            }
            foreach (string id in new[] { Week.TearsWgo, Week.GoddessWgo, WorldFacts.PrMachinePrefix + "_1" })
            {
                Expect(Exists<WGODef>(gb, id), "object " + id + " (a gate of the table) is gone");
            }
            foreach (string id in new[] { "church", "warehouse", "warehouse_cellar" })
            {
                Expect(Exists<WorldZoneDef>(gb, id), "zone " + id + " (a gate of the table) is gone");
            }
            // the morgue zone goes by either name
            Expect(Exists<WorldZoneDef>(gb, "resurrection") || Exists<WorldZoneDef>(gb, "resurrection_area"), "the resurrection zone (a gate of the table) is gone");

            if (_bad == 0)
            {
                Plugin.Log.LogInfo("Week check: the week table matches the game's data (" + _checks + " checks)");
            }
            else
            {
                Plugin.Log.LogWarning("Week check: " + _bad + " of " + _checks + " checks differ from the game's data; reminders for those days may be wrong");
            }
        }

        private static void Expect(bool ok, string what)
        {
            _checks++;
            if (ok)
            {
                return;
            }
            _bad++;
            Plugin.Log.LogWarning("Week check: " + what);
        }

        private static IEnumerable<string> Reveals(QuestDef q, Regex what)
        {
            List<LazyExpression>[] lists = { q.execExpressionsStart, q.execExpressionsFinish };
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

        private static string NextDay(string dayId)
        {
            int number = Orders.DayNumberOf(dayId);
            if (number < 1) // not a day of the week
            {
                return dayId;
            }
            int next = number % Week.Length + 1;
            foreach (string id in Week.AllDayIds())
            {
                if (Orders.DayNumberOf(id) == next)
                {
                    return id;
                }
            }
            return dayId;
        }

        private static bool Exists<T>(GameBalance gb, string id) where T : LazyBearTechnology.BalanceBaseObject
        {
            try
            {
                return gb.GetDataOrNull<T>(id) != null;
            }
            catch
            {
                return false;
            }
        }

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
                        items.Add(raw.Replace("\n", " "));
                    }
                }
            }
            return string.Join("; ", items.ToArray());
        }

        private static string Short(string s)
        {
            s = s.Replace("\n", " ");
            return s.Length > 120 ? s.Substring(0, 120) + "..." : s;
        }
    }
}
