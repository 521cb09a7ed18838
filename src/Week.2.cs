using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;

namespace GK2DayPlanner
{
    /// <summary>
    /// What falls on each day of the week: the day's sin, its fixed activity and the
    /// smaller events on it, each shown only once the player knows of it (its gate).
    /// WeekCheck checks the table against the game's data once a run.
    /// </summary>
    internal static class Week
    {
        public const int Length = 6;

        /// <summary>
        /// One activity of the week and the day it falls on. Gate says when the
        /// player knows of it; the text keys say the rest.
        /// </summary>
        private sealed class Activity
        {
            public string DayId;
            public string Key;          // locale key prefix of the reminder's text
            public string DetailKey;    // locale key of the alert's optional second line
            public Gate Gate;
        }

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
            NewPeople,      // quest 35 done
        }

        /// <summary>
        /// One row per day at most; Find returns the first match, so a second row for the same day
        /// would never be shown. Each DayId must also have a SinKey entry, or SinName falls back to
        /// the raw id.
        /// </summary>
        private static readonly Activity[] Table = {
            new Activity { DayId = "day_pride",    Key = "ActOrders",        DetailKey = "ActOrdersD",        Gate = Gate.Always },
            new Activity { DayId = "day_wrath",    Key = "ActSermon",        DetailKey = null,                Gate = Gate.Church },
            new Activity { DayId = "day_envy",     Key = "ActResurrection",  DetailKey = "ActResurrectionD",  Gate = Gate.Resurrection },
            new Activity { DayId = "day_lust",     Key = "ActShip",          DetailKey = "ActShipD",          Gate = Gate.Pier },
            new Activity { DayId = "day_gluttony", Key = "ActPrMachine",     DetailKey = "ActPrMachineD",     Gate = Gate.PrMachine },
            new Activity { DayId = "day_sloth",    Key = "ActBattle",        DetailKey = null,                Gate = Gate.Fights },
        };

        /// <summary>Smaller events that happen on their day but are not the day's name.</summary>
        private static readonly Activity[] Extra = {
            new Activity { DayId = "day_envy", Key = TearsKey,     DetailKey = "ActTearsD",       Gate = Gate.GoddessTears },
            new Activity { DayId = "day_lust", Key = "ActNewPeople", DetailKey = "ActNewPeopleD", Gate = Gate.NewPeople },
            new Activity { DayId = "day_lust", Key = "ActLooters",   DetailKey = "ActLootersD",   Gate = Gate.Looters },
            new Activity { DayId = "day_wrath", Key = CorpsesKey,    DetailKey = "ActCorpsesD",   Gate = Gate.Corpses },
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
        public const string CorpsesQuest = "51_crossroad_fixed_corpse_delivery";
        public const string NewPeopleQuest = "35_port_pop_new_people";
        public const string TearsWgo = "goddess_tears";
        public const string GoddessWgo = "npc_goddess_statue";
        public const string GoddessQuest = "63_swamp_goddess_speak";

        // The locale key of each day's sin.
        private static readonly Dictionary<string, string> SinKey = new Dictionary<string, string> {
            { "day_pride", "SinPride" },
            { "day_lust", "SinLust" },
            { "day_gluttony", "SinGluttony" },
            { "day_envy", "SinEnvy" },
            { "day_wrath", "SinWrath" },
            { "day_sloth", "SinSloth" },
        };

        /// <summary>
        /// A negative result means no run is loaded; Plan relies on that to return an empty list.
        /// </summary>
        public static int Today() { return Orders.Today(); }

        /// <summary>The game's current day-of-week id ("day_pride"...), or null outside a run.</summary>
        public static string TodayId() { return Orders.TodayId(); }

        /// <summary>An icon character for a day id (for the day's reminder); null for a day this mod doesn't know.</summary>
        public static string DayIcon(string dayId) { return Orders.DayIcon(dayId); }

        /// <summary>The sin a day carries, in the player's language ("Pride" ...), or the day id for a day this mod doesn't know.</summary>
        public static string SinName(string dayId)
        {
            string key;
            // An unknown day shows its id rather than null, so the bubble always has a sin word.
            return SinKey.TryGetValue(dayId, out key) ? L10n.T(key) : dayId;
        }

        /// <summary>The week, today-first, with each day's activity, whether the player knows of it yet, and which day is today.</summary>
        public static List<DayPlan> Plan()
        {
            var list = new List<DayPlan>();
            int today = Today();
            // Empty list, not null, so callers such as TodayPlan and EveryDayActivities can
            // iterate without checks.
            if (today < 0) return list; // not in a run

            // Built once per Plan, so every day's gates read one snapshot of zones, buildings and
            // map objects.
            var knowledge = new Knowledge();
            foreach (string dayId in Orders.Week())
            {
                // The number is compared with Today(), so IsToday depends on both using the same
                // numbering.
                int n = Orders.DayNumberOf(dayId);
                Activity a = Find(dayId);
                // A day with no table row still gets a row, with a null activity and Known false,
                // so the sin is still listed.
                list.Add(new DayPlan {
                    DayId = dayId,
                    Number = n,
                    Sin = SinName(dayId),
                    Activity = a != null ? L10n.T(a.Key) : null,
                    Detail = a != null && a.DetailKey != null ? L10n.T(a.DetailKey) : null,
                    Known = a != null && knowledge.Allows(a.Gate),
                    EveryDay = a != null && EveryDayByMod(a.Key),
                    IsToday = n == today,
                    InDays = Orders.DaysUntil(dayId)
                });
                // A day's extra events: a smaller thing the game puts on that day (the
                // tears, the looters, the new people). Shown under its day like the activity.
                foreach (Activity e in Extra)
                    if (e.DayId == dayId && knowledge.Allows(e.Gate))
                        list[list.Count - 1].Extras.Add(new DayExtra {
                            Key = e.Key,
                            Text = L10n.T(e.Key),
                            Short = L10n.T(e.Key + "Short"),
                            Detail = e.DetailKey != null ? L10n.T(e.DetailKey) : null
                        });
            }
            // Today first, then tomorrow, and so on round the week.
            list.Sort((a, b) => a.InDays.CompareTo(b.InDays));
            // The rows are ordered by InDays ascending.
            return list;
        }

        /// <summary>What the main bubble says (the day's sin; when known also its activity; with finished orders also those) — or null outside a run.</summary>
        /// <param name="withEvent">Adds the day's activity line, its extras and the tears line.</param>
        /// <param name="withOrders">Adds the line about orders that have come in.</param>
        public static string BubbleText(bool withEvent, bool withOrders)
        {
            // TodayPlan builds the whole week plan, which includes a scan of every scene for the
            // tears state.
            DayPlan today = TodayPlan();
            if (today == null) return null;

            string s = DayIcon(today.DayId) + " " + today.Sin;
            // An unknown or empty activity adds nothing, so before any gate opens the bubble is
            // only the icon and the sin.
            if (withEvent && today.Known && !string.IsNullOrEmpty(today.Activity))
                s += "\n" + today.Activity;
            if (withEvent)
            {
                // Tears are left out here because TearsLine below adds them. That line can also be
                // the waiting reminder, which does not depend on today's Extras.
                foreach (var extra in today.Extras)
                    if (extra.Key != TearsKey)
                        s += "\n" + extra.Text;
                string tears = TearsLine(today);
                if (tears != null) s += "\n" + tears;
            }
            if (withOrders)
            {
                string orders = OrdersLine();
                if (orders != null) s += "\n" + orders;
            }
            return s;
        }

        /// <summary>Says how many orders have come in, or null when none has or another mod's clerk collects them.</summary>
        private static string OrdersLine()
        {
            // When another mod's clerk takes the orders, this mod says nothing about them, even if
            // some are finished.
            if (OtherMods.ClerkCollects) return null;
            var orders = Orders.Current();
            if (orders.Count == 0) return null;

            int ready = orders.Count(o => o.Finished);
            // This only counts finished orders. Orders that have come in but are not finished
            // produce no line.
            if (ready > 0) return L10n.F("BubbleOrdersReady", ready);
            return null;
        }

        /// <summary>The tears line: a reminder while tears are waiting, or today's tears entry when they are expected.</summary>
        public static string TearsLine(DayPlan today)
        {
            TearsState tears = Tears();
            // Waiting wins on any day: tears lying in the world are mentioned even when today is
            // not their day.
            if (tears == TearsState.Waiting) return L10n.T("TearsWaiting");
            var t = today != null ? today.Extras.FirstOrDefault(x => x.Key == TearsKey) : null;
            // Expected tears are only mentioned on the day whose Extras hold the tears entry,
            // which is the day of ActTears in Extra.
            if (t != null && tears == TearsState.Expected) return t.Text;
            return null;
        }

        public static bool QuestDone(string questId)
        {
            // Any failure reading the save counts as not done, so a gate stays closed rather than
            // throwing out of Plan.
            try
            {
                GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                return save != null && save.questSystemData != null
                    && save.questSystemData.IsQuestInStatus(questId, QuestStatus.Finished);
            }
            catch { return false; }
        }

        /// <summary>Whether the Goddess's tears are blocked, waiting in the world or expected — Unknown when the state is unknown (before or outside a run).</summary>
        public static TearsState Tears()
        {
            try
            {
                GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                if (save == null || save.questSystemData == null) return TearsState.Unknown;
                // Before the Goddess has spoken there is no reminder of the event.
                if (!save.questSystemData.IsQuestInStatus(GoddessQuest, QuestStatus.Finished)) return TearsState.Unknown;

                WgoData statue = null;
                bool tears = false;
                // Every scene is scanned, because the tears and the statue may be in any loaded
                // scene's object list.
                WorldData world = save.worldData;
                if (world != null && world.gameSceneDataList != null)
                    foreach (var scene in world.gameSceneDataList)
                        if (scene != null && scene.wgoDataList != null)
                            foreach (var wgo in scene.wgoDataList)
                            {
                                if (wgo == null) continue;
                                if (wgo.id == TearsWgo) tears = true;
                                else if (wgo.id == GoddessWgo) statue = wgo;
                            }

                // The block only matters while no tears lie in the world. Tears that are already
                // there are Waiting, blocked or not.
                if (statue != null && statue.GetGameRes("block_tears_spawn") > 0f)
                    return tears ? TearsState.Waiting : TearsState.Blocked;
                return tears ? TearsState.Waiting : TearsState.Expected;
            }
            catch (Exception e)
            {
                // Throttled because Tears runs on every Plan and bubble refresh, so one persistent
                // error would otherwise flood the log.
                Plugin.LogThrottled("Tears: " + e.Message);
                return TearsState.Unknown;
            }
        }

        public enum TearsState { Unknown, Blocked, Waiting, Expected }

        /// <summary>Whether some orders have come in that are worth a word.</summary>
        public static bool OrdersWorthAWord() { return OrdersLine() != null; }

        /// <summary>
        /// Only the sermon and resurrection rows can be made every-day by another mod; every other
        /// key gives false.
        /// </summary>
        private static bool EveryDayByMod(string activityKey)
        {
            if (activityKey == "ActSermon") return OtherMods.SermonEveryDay;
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
                if (d.IsToday) return d;
            return null;
        }

        private static Activity Find(string dayId)
        {
            foreach (Activity a in Table) if (a.DayId == dayId) return a;
            return null;
        }

        /// <summary>Day ids the planner knows; the public face of Orders.DayIds.</summary>
        public static string[] AllDayIds() { return Orders.DayIds(); }

        /// <summary>The day an activity key falls on, or null for one the table doesn't know.</summary>
        public static string DayOf(string activityKey)
        {
            // Table is searched before Extra, so a key in both would report the main row's day.
            foreach (Activity a in Table) if (a.Key == activityKey) return a.DayId;
            foreach (Activity e in Extra) if (e.Key == activityKey) return e.DayId;
            return null;
        }

        /// <summary>
        /// Pairs are (activity key, day), the reverse of Entries; WeekCheck reads e.Value as the
        /// day.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> MainEntries()
        {
            foreach (Activity a in Table) yield return new KeyValuePair<string, string>(a.Key, a.DayId);
        }

        public static IEnumerable<KeyValuePair<string, string>> Entries()
        {
            // Pairs are (day, activity key), and days repeat because Extra adds more events on the
            // same day.
            foreach (Activity a in Table) yield return new KeyValuePair<string, string>(a.DayId, a.Key);
            foreach (Activity e in Extra) yield return new KeyValuePair<string, string>(e.DayId, e.Key);
        }

        /// <summary>
        /// What the player knows: the zones seen, the buildings unlocked, whether a
        /// panic reduction machine stands or is unlocked, and whether fights are on the map.
        /// </summary>
        private sealed class Knowledge
        {
            private readonly HashSet<string> _zones = new HashSet<string>();
            private readonly HashSet<string> _buildings = new HashSet<string>();
            private bool _prMachine;
            private bool _fights;

            /// <summary>
            /// Each source is null-checked on its own, so a partly loaded save yields partial
            /// knowledge instead of an exception.
            /// </summary>
            public Knowledge()
            {
                try
                {
                    GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                    KnowledgeSystem k = save != null ? save.knowledgeSystem : null;
                    if (k != null)
                    {
                        // Visited zones and zones known on the map go into one set; either kind
                        // opens a zone gate.
                        if (k.visitedWorldZones != null) foreach (string z in k.visitedWorldZones) _zones.Add(z);
                        if (k.knownMapZones != null) foreach (string z in k.knownMapZones) _zones.Add(z);
                        if (k.unlockedBuildings != null) foreach (string b in k.unlockedBuildings) _buildings.Add(b);
                        _fights = k.activeMapFightIcons != null && k.activeMapFightIcons.Count > 0;
                    }
                    WorldData world = save != null ? save.worldData : null;
                    if (world != null && world.gameSceneDataList != null)
                        foreach (var scene in world.gameSceneDataList)
                            if (scene != null && scene.wgoDataList != null)
                                foreach (var wgo in scene.wgoDataList)
                                    if (wgo != null && !string.IsNullOrEmpty(wgo.id) && wgo.id.StartsWith("panic_reduction_machine"))
                                        _prMachine = true;
                }
                catch (Exception e) { Plugin.Log.LogWarning("Week knowledge: " + e.Message); }

                // This runs outside the try, so unlocked buildings still count when the world scan
                // threw part way.
                if (!_prMachine)
                    foreach (string b in _buildings)
                        if (b != null && b.StartsWith("panic_reduction_machine")) { _prMachine = true; break; }
            }

            public bool Allows(Gate gate)
            {
                switch (gate)
                {
                    case Gate.Always: return true;
                    case Gate.Church: return _zones.Contains("church");
                    case Gate.Resurrection:
                        return _zones.Contains("resurrection") || _zones.Contains("resurrection_area");
                    // The pier uses the same quest as NewPeople, so the ship activity and the
                    // new-people extra open together.
                    case Gate.Pier: return QuestDone(NewPeopleQuest);
                    case Gate.PrMachine: return _prMachine;
                    case Gate.Fights: return _fights;
                    case Gate.Looters: return QuestDone(LootersQuest);
                    case Gate.Corpses: return QuestDone(CorpsesQuest);
                    case Gate.NewPeople: return QuestDone(NewPeopleQuest);
                    case Gate.GoddessTears:
                    {
                        TearsState t = Tears();
                        return t == TearsState.Expected || t == TearsState.Waiting;
                    }
                }
                // A gate not listed above stays closed.
                return false;
            }
        }
    }
}
