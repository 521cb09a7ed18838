/*
 * Builds the week's plan for the reminder bubble: each day of the game's week gets a row with its
 * sin, its main activity from Table and any Extra events, each shown only once its gate opens.
 * MakePlan takes the days from Orders, builds one Knowledge snapshot from the save and the world
 * scan, then sorts the rows by how many days until each comes round. Plan caches that list for one
 * Unity frame, so BubbleText, TodayPlan and EveryDayActivities share it. BubbleText joins today's
 * icon, sin, activity, extras, the tears line from Tears and the finished-orders count into the
 * bubble's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace GK2DayPlanner
{
    /// <summary>
    /// What falls on each day of the week: the day's sin, its fixed activity and the
    /// smaller events on it, each shown only once the player knows of it (its gate).
    /// WeekCheck checks the table against the game's data once a run.
    /// </summary>
    internal static class Week
    {
        /// <summary>
        /// Days in a week. WeekCheck compares the game's week against it, and NextDay wraps day
        /// numbers with it, so day 6 is followed by day 1.
        /// </summary>
        public const int Length = 6;

        /// <summary>What must be true for the day's activity to exist yet.</summary>
        private enum Gate
        {
            Always,         // commerce, the sin itself
            Church,         // the church zone is known
            Resurrection,   // the resurrection zone is known
            Pier,           // people are arriving (quest 35 done)
            PrMachine,      // a panic reduction machine stands or is unlocked
            Fights,         // a fight is really waiting on the map
            GoddessTears,   // the Goddess's tears are expected or waiting
            Looters,        // quest 34 done
            Corpses,        // quest 51 done
            NewPeople       // quest 35 done
        }

        /// <summary>
        /// Unknown is the first member, so it is also the default value of a TearsState.
        /// </summary>
        public enum TearsState
        {
            /// <summary>
            /// Tears gives this outside a run, before the goddess quest is completed, when the
            /// world scan reports an error, or when reading throws.
            /// </summary>
            Unknown,
            /// <summary>
            /// The statue's block_tears_spawn resource is above zero and no tears object lies in
            /// any scene.
            /// </summary>
            Blocked,
            /// <summary>
            /// A tears object lies in some scene; this wins over the block.
            /// </summary>
            Waiting,
            /// <summary>
            /// The goddess quest is completed, nothing blocks the spawn and no tears lie yet.
            /// </summary>
            Expected
        }

        /// <summary>
        /// One activity of the week and the day it falls on. Gate says when the
        /// player knows of it; the text keys say the rest.
        /// </summary>
        private sealed class Activity
        {
            /// <summary>
            /// Must equal one of Orders' day ids, or Find, DayOf and the Extra loop in MakePlan
            /// never pair the row with a day.
            /// </summary>
            public string DayId;
            public string Key;          // locale key prefix of the reminder's text
            public string DetailKey;    // locale key of the alert's optional second line
            /// <summary>
            /// Decided on each plan build by Knowledge.Allows. A closed gate leaves a main row with
            /// Known false, but drops an extra entirely.
            /// </summary>
            public Gate Gate;
        }

        /// <summary>
        /// What the player knows: the zones seen, the buildings unlocked, whether a
        /// panic reduction machine stands or is unlocked, and whether fights are on the map.
        /// </summary>
        // what this save has already seen: zones, unlocked buildings, fights on the map and a built machine
        private sealed class Knowledge
        {
            /// <summary>
            /// True when the world scan finds a machine object, or when an unlocked building's id
            /// starts with WorldFacts.PrMachinePrefix.
            /// </summary>
            private bool _prMachine;
            /// <summary>
            /// Set only when the knowledge system exists; otherwise it stays false.
            /// </summary>
            private bool _fights;
            /// <summary>
            /// Ids are compared exactly with the default string comparer, so "church" must match
            /// the save's id character for character.
            /// </summary>
            private readonly HashSet<string> _zones = new HashSet<string>();
            private readonly HashSet<string> _buildings = new HashSet<string>();

            /// <summary>
            /// Each source is null-checked on its own, so a partly loaded save yields partial
            /// knowledge instead of an exception.
            /// </summary>
            public Knowledge()
            {
                try
                {
                    GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                    KnowledgeSystem knowledge = save != null ? save.knowledgeSystem : null;
                    if (knowledge != null)
                    {
                        // Visited zones and zones known on the map go into one set; either kind
                        // opens a zone gate.
                        if (knowledge.visitedWorldZones != null)
                        {
                            foreach (string zone in knowledge.visitedWorldZones)
                            {
                                _zones.Add(zone);
                            }
                        }
                        if (knowledge.knownMapZones != null)
                        {
                            foreach (string zone in knowledge.knownMapZones)
                            {
                                _zones.Add(zone);
                            }
                        }
                        if (knowledge.unlockedBuildings != null)
                        {
                            foreach (string building in knowledge.unlockedBuildings)
                            {
                                _buildings.Add(building);
                            }
                        }
                        // An empty icon list gives false, so the battle row stays unknown until at
                        // least one fight icon is active.
                        _fights = knowledge.activeMapFightIcons != null && knowledge.activeMapFightIcons.Count > 0;
                    }
                    // Read is cached per frame and save, so the Tears call made for the
                    // GoddessTears gate later in the same plan reuses this scan.
                    WorldFacts world = WorldFacts.Read();
                    if (world.Error != null)
                    {
                        // Throwing skips the assignment below, which leaves _prMachine false until
                        // the building fallback runs.
                        throw new Exception(world.Error);
                    }
                    _prMachine = world.PrMachine;
                }
                catch (Exception e)
                {
                    // This warning is not throttled. Knowledge is built once per rebuilt plan, so
                    // it is logged at most once per frame.
                    Plugin.Log.LogWarning("Week knowledge: " + e.Message);
                }
                // This runs outside the try, so unlocked buildings still count when the world scan
                // threw part way.
                if (!_prMachine)
                {
                    foreach (string building in _buildings)
                    {
                        // A null building id is skipped. Any id that begins with the prefix
                        // counts, so one unlocked machine building is enough.
                        if (building != null && building.StartsWith(WorldFacts.PrMachinePrefix))
                        {
                            _prMachine = true;
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Zone and machine gates read the snapshot taken in the constructor. Quest gates and
            /// GoddessTears query the save afresh on every call.
            /// </summary>
            public bool Allows(Gate gate)
            {
                switch (gate)
                {
                    case Gate.Always:
                        return true;
                    case Gate.Church:
                        return _zones.Contains("church");
                    case Gate.Resurrection:
                        // Either id opens the gate; WeekCheck accepts the same two names for this
                        // zone.
                        return _zones.Contains("resurrection") || _zones.Contains("resurrection_area");
                    // The pier uses the same quest as NewPeople, so the ship activity and the
                    // new-people extra open together.
                    case Gate.Pier:
                        return QuestDone(NewPeopleQuest);
                    case Gate.PrMachine:
                        return _prMachine;
                    case Gate.Fights:
                        return _fights;
                    case Gate.Looters:
                        return QuestDone(LootersQuest);
                    case Gate.Corpses:
                        return QuestDone(CorpsesQuest);
                    case Gate.NewPeople:
                        return QuestDone(NewPeopleQuest);
                    case Gate.GoddessTears:
                        // Blocked and Unknown both keep the tears extra hidden.
                        TearsState tears = Tears();
                        return tears == TearsState.Expected || tears == TearsState.Waiting;
                    // A gate not listed above stays closed.
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// One row per day at most; Find returns the first match, so a second row for the same day
        /// would never be shown. Each DayId must also have a SinKey entry, or SinName falls back to
        /// the raw id.
        /// </summary>
        private static readonly Activity[] Table =
        {
            new Activity { DayId = "day_pride", Key = "ActOrders", DetailKey = "ActOrdersD", Gate = Gate.Always },
            new Activity { DayId = "day_wrath", Key = "ActSermon", DetailKey = null, Gate = Gate.Church },
            new Activity { DayId = "day_envy", Key = "ActResurrection", DetailKey = "ActResurrectionD", Gate = Gate.Resurrection },
            new Activity { DayId = "day_lust", Key = "ActShip", DetailKey = "ActShipD", Gate = Gate.Pier },
            new Activity { DayId = "day_gluttony", Key = "ActPrMachine", DetailKey = "ActPrMachineD", Gate = Gate.PrMachine },
            new Activity { DayId = "day_sloth", Key = "ActBattle", DetailKey = null, Gate = Gate.Fights }
        };

        /// <summary>Smaller events that happen on their day but are not the day's name.</summary>
        private static readonly Activity[] Extra =
        {
            new Activity { DayId = "day_envy", Key = TearsKey, DetailKey = "ActTearsD", Gate = Gate.GoddessTears },
            new Activity { DayId = "day_lust", Key = "ActNewPeople", DetailKey = "ActNewPeopleD", Gate = Gate.NewPeople },
            new Activity { DayId = "day_lust", Key = "ActLooters", DetailKey = "ActLootersD", Gate = Gate.Looters },
            new Activity { DayId = "day_wrath", Key = CorpsesKey, DetailKey = "ActCorpsesD", Gate = Gate.Corpses }
        };

        /// <summary>
        /// These are const, so Extra can read them above their declaration. As static readonly
        /// fields they would still be null when Extra is built, because static fields initialise in
        /// text order.
        /// </summary>
        public const string TearsKey = "ActTears";
        public const string CorpsesKey = "ActCorpses";

        /// <summary>Quests and objects the gates read; WeekCheck checks they still exist.</summary>
        public const string LootersQuest = "34_port_looters_book";
        /// <summary>
        /// Gates the corpses extra on day_wrath.
        /// </summary>
        public const string CorpsesQuest = "51_crossroad_fixed_corpse_delivery";
        /// <summary>
        /// Read by both the Pier gate and the NewPeople gate.
        /// </summary>
        public const string NewPeopleQuest = "35_port_pop_new_people";
        /// <summary>
        /// An object with this id in any scene makes WorldFacts report tears lying, and so makes
        /// Tears report Waiting.
        /// </summary>
        public const string TearsWgo = "goddess_tears";
        /// <summary>
        /// WorldFacts keeps this object as Statue; its block_tears_spawn resource decides between
        /// Blocked and Expected.
        /// </summary>
        public const string GoddessWgo = "npc_goddess_statue";
        /// <summary>
        /// Until this quest is completed and finished, Tears returns Unknown and the tears extra
        /// stays hidden.
        /// </summary>
        public const string GoddessQuest = "63_swamp_goddess_speak";

        // The locale key of each day's sin.
        private static readonly Dictionary<string, string> SinKey = new Dictionary<string, string>
        {
            { "day_pride", "SinPride" },
            { "day_lust", "SinLust" },
            { "day_gluttony", "SinGluttony" },
            { "day_envy", "SinEnvy" },
            { "day_wrath", "SinWrath" },
            { "day_sloth", "SinSloth" }
        };

        /// <summary>
        /// The last plan built. Every caller in the same frame gets this same list instance.
        /// </summary>
        private static List<DayPlan> _plan;
        /// <summary>
        /// Starts at -1 so that no frame count matches before the first build.
        /// </summary>
        private static int _planFrame = -1;

        /// <summary>
        /// A negative result means no run is loaded; Plan relies on that to return an empty list.
        /// </summary>
        public static int Today() => Orders.Today();

        /// <summary>The game's current day-of-week id ("day_pride"...), or null outside a run.</summary>
        public static string TodayId() => Orders.TodayId();

        /// <summary>An icon character for a day id (for the day's reminder); null for a day this mod doesn't know.</summary>
        public static string DayIcon(string dayId) => Orders.DayIcon(dayId);

        /// <summary>The sin a day carries, in the player's language ("Pride" ...), or the day id for a day this mod doesn't know.</summary>
        public static string SinName(string dayId)
        {
            // For example, day_envy gives L10n.T("SinEnvy"), while an id missing from SinKey is
            // returned unchanged.
            string key;
            // An unknown day shows its id rather than null, so the bubble always has a sin word.
            return SinKey.TryGetValue(dayId, out key) ? L10n.T(key) : dayId;
        }

        /// <summary>The week, today-first, with each day's activity, whether the player knows of it yet, and which day is today.</summary>
        public static List<DayPlan> Plan()
        {
            // The cache is keyed on Unity's frame counter: every call in one frame returns the
            // same plan, and a change in the save shows from the next frame on.
            int frame = Time.frameCount;
            if (_plan != null && _planFrame == frame)
            {
                return _plan;
            }
            _plan = MakePlan();
            _planFrame = frame;
            return _plan;
        }

        private static List<DayPlan> MakePlan()
        {
            List<DayPlan> plan = new List<DayPlan>();
            int today = Today();
            // Empty list, not null, so callers such as TodayPlan and EveryDayActivities can
            // iterate without checks.
            if (today < 0)
            {
                return plan;
            }
            // Built once per Plan, so every day's gates read one snapshot of zones, buildings and
            // map objects.
            Knowledge known = new Knowledge();
            // Rows are added in Orders' week order, then the sort at the end reorders them by
            // InDays.
            foreach (string dayId in Orders.Week())
            {
                // The number is compared with Today(), so IsToday depends on both using the same
                // numbering.
                int number = Orders.DayNumberOf(dayId);
                // Find takes the first Table row for the day; extras are matched separately below.
                Activity activity = Find(dayId);
                // A day with no table row still gets a row, with a null activity and Known false,
                // so the sin is still listed.
                plan.Add(new DayPlan
                {
                    DayId = dayId,
                    Number = number,
                    Sin = SinName(dayId),
                    Activity = activity != null ? L10n.T(activity.Key) : null,
                    Detail = activity != null && activity.DetailKey != null ? L10n.T(activity.DetailKey) : null,
                    Known = activity != null && known.Allows(activity.Gate),
                    EveryDay = activity != null && EveryDayByMod(activity.Key),
                    IsToday = number == today,
                    InDays = Orders.DaysUntil(dayId)
                });
                // A day's extra events: a smaller thing the game puts on that day (the
                // tears, the looters, the new people). Shown under its day like the activity.
                foreach (Activity extra in Extra)
                {
                    // Several extras can share a day. On day_lust, both the new-people entry and
                    // the looters entry can appear, each behind its own gate.
                    if (extra.DayId == dayId && known.Allows(extra.Gate))
                    {
                        // The row just added is the last one in the list, so the extra attaches to
                        // the current day.
                        plan[plan.Count - 1].Extras.Add(new DayExtra
                        {
                            Key = extra.Key,
                            Text = L10n.T(extra.Key),
                            Short = L10n.T(extra.Key + "Short"),
                            Detail = extra.DetailKey != null ? L10n.T(extra.DetailKey) : null
                        });
                    }
                }
            }
            // Today first, then tomorrow, and so on round the week.
            plan.Sort((a, b) => a.InDays.CompareTo(b.InDays));
            // The rows are ordered by InDays ascending.
            return plan;
        }

        /// <summary>What the main bubble says (the day's sin; when known also its activity; with finished orders also those) — or null outside a run.</summary>
        /// <param name="withEvent">Adds the day's activity line, its extras and the tears line.</param>
        /// <param name="withOrders">Adds the line about orders that have come in.</param>
        public static string BubbleText(bool withEvent, bool withOrders)
        {
            // TodayPlan builds the whole week plan, which includes a scan of every scene for the
            // tears state.
            DayPlan today = TodayPlan();
            if (today == null)
            {
                return null;
            }
            // If DayIcon gives null, concatenation treats it as empty and the text begins with the
            // space. For example, on day_wrath with the church known, the corpses quest done and
            // withEvent true, the text is the icon and sin, then the sermon line, then the corpses
            // text.
            string text = DayIcon(today.DayId) + " " + today.Sin;
            // An unknown or empty activity adds nothing, so before any gate opens the bubble is
            // only the icon and the sin.
            if (withEvent && today.Known && !string.IsNullOrEmpty(today.Activity))
            {
                text += "\n" + today.Activity;
            }
            if (withEvent)
            {
                // Tears are left out here because TearsLine below adds them. That line can also be
                // the waiting reminder, which does not depend on today's Extras.
                foreach (DayExtra extra in today.Extras)
                {
                    if (extra.Key != TearsKey)
                    {
                        text += "\n" + extra.Text;
                    }
                }
                // Tears is read again here, but WorldFacts.Read returns the scan already made this
                // frame.
                string tears = TearsLine(today);
                if (tears != null)
                {
                    text += "\n" + tears;
                }
            }
            if (withOrders)
            {
                string orders = OrdersLine();
                if (orders != null)
                {
                    text += "\n" + orders;
                }
            }
            return text;
        }

        /// <summary>Says how many orders have come in, or null when none has or another mod's clerk collects them.</summary>
        private static string OrdersLine()
        {
            // When another mod's clerk takes the orders, this mod says nothing about them, even if
            // some are finished.
            if (OtherMods.ClerkCollects)
            {
                return null;
            }
            // Orders.Current is read afresh on every call; it is not part of the cached plan.
            List<OrderInfo> orders = Orders.Current();
            if (orders.Count == 0)
            {
                return null;
            }
            // Example: three orders with one finished give ready = 1, and the line is
            // BubbleOrdersReady formatted with 1.
            int ready = orders.Count(o => o.Finished);
            // This only counts finished orders. Orders that have come in but are not finished
            // produce no line.
            if (ready > 0)
            {
                return L10n.F("BubbleOrdersReady", ready);
            }
            return null;
        }

        /// <summary>The tears line: a reminder while tears are waiting, or today's tears entry when they are expected.</summary>
        public static string TearsLine(DayPlan today)
        {
            // The state comes from Tears, not from today's row; the row only decides whether an
            // Expected state is mentioned.
            TearsState tears = Tears();
            // Waiting wins on any day: tears lying in the world are mentioned even when today is
            // not their day.
            if (tears == TearsState.Waiting)
            {
                return L10n.T("TearsWaiting");
            }
            // A null today gives null here, so only the waiting reminder can be returned.
            DayExtra mine = today?.Extras.FirstOrDefault(x => x.Key == TearsKey);
            // Expected tears are only mentioned on the day whose Extras hold the tears entry,
            // which is the day of ActTears in Extra.
            if (mine != null && tears == TearsState.Expected)
            {
                return mine.Text;
            }
            return null;
        }

        public static bool QuestDone(string questId)
        {
            // Any failure reading the save counts as not done, so a gate stays closed rather than
            // throwing out of Plan.
            try
            {
                GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                // Only the CompletedAndFinished status counts; a quest that is still running, or
                // in any other status, gives false.
                return save != null && save.questSystemData != null
                    && save.questSystemData.IsQuestInStatus(questId, QuestStatus.CompletedAndFinished);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Whether the Goddess's tears are blocked, waiting in the world or expected — Unknown when the state is unknown (before or outside a run).</summary>
        public static TearsState Tears()
        {
            try
            {
                GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                // Outside a run there is no save or quest data, so the result is Unknown without
                // any scan.
                if (save == null || save.questSystemData == null)
                {
                    return TearsState.Unknown;
                }
                // Before the Goddess has spoken there is no reminder of the event.
                if (!save.questSystemData.IsQuestInStatus(GoddessQuest, QuestStatus.CompletedAndFinished))
                {
                    return TearsState.Unknown;
                }
                // Every scene is scanned, because the tears and the statue may be in any loaded
                // scene's object list.
                WorldFacts world = WorldFacts.Read();
                if (world.Error != null)
                {
                    Plugin.LogThrottled("Tears: " + world.Error);
                    return TearsState.Unknown;
                }
                WgoData statue = world.Statue;
                // A missing statue counts as not blocked, so with no tears lying the state is
                // Expected.
                bool blocked = statue != null && statue.GetGameRes("block_tears_spawn") > 0.0f;
                // The block only matters while no tears lie in the world. Tears that are already
                // there are Waiting, blocked or not.
                return blocked
                    ? (world.TearsLying ? TearsState.Waiting : TearsState.Blocked)
                    : (world.TearsLying ? TearsState.Waiting : TearsState.Expected);
            }
            catch (Exception e)
            {
                // Throttled because Tears runs on every Plan and bubble refresh, so one persistent
                // error would otherwise flood the log.
                Plugin.LogThrottled("Tears: " + e.Message);
                return TearsState.Unknown;
            }
        }

        /// <summary>Whether some orders have come in that are worth a word.</summary>
        public static bool OrdersWorthAWord() => OrdersLine() != null;

        /// <summary>
        /// Only the sermon and resurrection rows can be made every-day by another mod; every other
        /// key gives false.
        /// </summary>
        private static bool EveryDayByMod(string activityKey)
        {
            // ActSermon returns the other mod's sermon flag directly, without the resurrection
            // test below.
            if (activityKey == "ActSermon")
            {
                return OtherMods.SermonEveryDay;
            }
            return activityKey == "ActResurrection" && OtherMods.ResurrectionEveryDay;
        }

        /// <summary>The known activities that another mod makes happen every day.</summary>
        public static List<DayPlan> EveryDayActivities()
        {
            // Unknown activities are dropped, so another mod's every-day flag never reveals an
            // activity the player hasn't unlocked.
            return Plan().Where(d => d.EveryDay && d.Known && !string.IsNullOrEmpty(d.Activity)).ToList();
        }

        /// <summary>Today's row, or null when the game isn't in a run.</summary>
        public static DayPlan TodayPlan()
        {
            // Plan holds at most one row with IsToday, and none outside a run, which gives null
            // here.
            foreach (DayPlan d in Plan())
            {
                // Returns the first row marked IsToday. When Today() is negative, MakePlan returns
                // no rows, so the loop finds nothing.
                if (d.IsToday)
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// A linear scan over Table's rows. A day with no row gives null, which MakePlan turns into
        /// an unknown row.
        /// </summary>
        private static Activity Find(string dayId)
        {
            foreach (Activity a in Table)
            {
                if (a.DayId == dayId)
                {
                    return a;
                }
            }
            return null;
        }

        /// <summary>Day ids the planner knows; the public face of Orders.DayIds.</summary>
        public static string[] AllDayIds() => Orders.DayIds();

        /// <summary>The day an activity key falls on, or null for one the table doesn't know.</summary>
        public static string DayOf(string activityKey)
        {
            // Table is searched before Extra, so a key in both would report the main row's day.
            foreach (Activity a in Table)
            {
                // Keys are matched exactly. For example, ActTears is not in Table, so the search
                // falls through to Extra and returns day_envy.
                if (a.Key == activityKey)
                {
                    return a.DayId;
                }
            }
            foreach (Activity a in Extra)
            {
                if (a.Key == activityKey)
                {
                    return a.DayId;
                }
            }
            return null;
        }

        /// <summary>
        /// Pairs are (activity key, day), the reverse of Entries; WeekCheck reads e.Value as the
        /// day.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> MainEntries()
        {
            // Yields only Table rows, in table order. WeekCheck checks that some quest reveals
            // each of their days on the HUD.
            foreach (Activity a in Table)
            {
                yield return new KeyValuePair<string, string>(a.Key, a.DayId);
            }
        }

        /// <summary>
        /// WeekCheck uses these pairs to check that every day in Table and Extra is a day the game
        /// numbers.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> Entries()
        {
            // Pairs are (day, activity key), and days repeat because Extra adds more events on the
            // same day.
            foreach (Activity a in Table)
            {
                yield return new KeyValuePair<string, string>(a.DayId, a.Key);
            }
            foreach (Activity a in Extra)
            {
                yield return new KeyValuePair<string, string>(a.DayId, a.Key);
            }
        }
    }
}
