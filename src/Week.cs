using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace GK2DayPlanner
{
    internal static class Week
    {
        public const int Length = 6;

        private enum Gate
        {
            Always,
            Church,
            Resurrection,
            Pier,
            PrMachine,
            Fights,
            GoddessTears,
            Looters,
            Corpses,
            NewPeople
        }

        public enum TearsState
        {
            Unknown,
            Blocked,
            Waiting,
            Expected
        }

        private sealed class Activity
        {
            public string DayId;
            public string Key;
            public string DetailKey;
            public Gate Gate;
        }

        // what this save has already seen: zones, unlocked buildings, fights on the map and a built machine
        private sealed class Knowledge
        {
            private bool _prMachine;
            private bool _fights;
            private readonly HashSet<string> _zones = new HashSet<string>();
            private readonly HashSet<string> _buildings = new HashSet<string>();

            public Knowledge()
            {
                try
                {
                    GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                    KnowledgeSystem knowledge = save != null ? save.knowledgeSystem : null;
                    if (knowledge != null)
                    {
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
                        _fights = knowledge.activeMapFightIcons != null && knowledge.activeMapFightIcons.Count > 0;
                    }
                    WorldFacts world = WorldFacts.Read();
                    if (world.Error != null)
                    {
                        throw new Exception(world.Error);
                    }
                    _prMachine = world.PrMachine;
                }
                catch (Exception e)
                {
                    Plugin.Log.LogWarning("Week knowledge: " + e.Message);
                }
                if (!_prMachine)
                {
                    foreach (string building in _buildings)
                    {
                        if (building != null && building.StartsWith(WorldFacts.PrMachinePrefix))
                        {
                            _prMachine = true;
                            break;
                        }
                    }
                }
            }

            public bool Allows(Gate gate)
            {
                switch (gate)
                {
                    case Gate.Always:
                        return true;
                    case Gate.Church:
                        return _zones.Contains("church");
                    case Gate.Resurrection:
                        return _zones.Contains("resurrection") || _zones.Contains("resurrection_area");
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
                        TearsState tears = Tears();
                        return tears == TearsState.Expected || tears == TearsState.Waiting;
                    default:
                        return false;
                }
            }
        }

        private static readonly Activity[] Table =
        {
            new Activity { DayId = "day_pride", Key = "ActOrders", DetailKey = "ActOrdersD", Gate = Gate.Always },
            new Activity { DayId = "day_wrath", Key = "ActSermon", DetailKey = null, Gate = Gate.Church },
            new Activity { DayId = "day_envy", Key = "ActResurrection", DetailKey = "ActResurrectionD", Gate = Gate.Resurrection },
            new Activity { DayId = "day_lust", Key = "ActShip", DetailKey = "ActShipD", Gate = Gate.Pier },
            new Activity { DayId = "day_gluttony", Key = "ActPrMachine", DetailKey = "ActPrMachineD", Gate = Gate.PrMachine },
            new Activity { DayId = "day_sloth", Key = "ActBattle", DetailKey = null, Gate = Gate.Fights }
        };

        private static readonly Activity[] Extra =
        {
            new Activity { DayId = "day_envy", Key = TearsKey, DetailKey = "ActTearsD", Gate = Gate.GoddessTears },
            new Activity { DayId = "day_lust", Key = "ActNewPeople", DetailKey = "ActNewPeopleD", Gate = Gate.NewPeople },
            new Activity { DayId = "day_lust", Key = "ActLooters", DetailKey = "ActLootersD", Gate = Gate.Looters },
            new Activity { DayId = "day_wrath", Key = CorpsesKey, DetailKey = "ActCorpsesD", Gate = Gate.Corpses }
        };

        public const string TearsKey = "ActTears";
        public const string CorpsesKey = "ActCorpses";
        public const string LootersQuest = "34_port_looters_book";
        public const string CorpsesQuest = "51_crossroad_fixed_corpse_delivery";
        public const string NewPeopleQuest = "35_port_pop_new_people";
        public const string TearsWgo = "goddess_tears";
        public const string GoddessWgo = "npc_goddess_statue";
        public const string GoddessQuest = "63_swamp_goddess_speak";

        private static readonly Dictionary<string, string> SinKey = new Dictionary<string, string>
        {
            { "day_pride", "SinPride" },
            { "day_lust", "SinLust" },
            { "day_gluttony", "SinGluttony" },
            { "day_envy", "SinEnvy" },
            { "day_wrath", "SinWrath" },
            { "day_sloth", "SinSloth" }
        };

        private static List<DayPlan> _plan;
        private static int _planFrame = -1;

        public static int Today() => Orders.Today();

        public static string TodayId() => Orders.TodayId();

        public static string DayIcon(string dayId) => Orders.DayIcon(dayId);

        public static string SinName(string dayId)
        {
            string key;
            return SinKey.TryGetValue(dayId, out key) ? L10n.T(key) : dayId;
        }

        public static List<DayPlan> Plan()
        {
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
            if (today < 0)
            {
                return plan;
            }
            Knowledge known = new Knowledge();
            foreach (string dayId in Orders.Week())
            {
                int number = Orders.DayNumberOf(dayId);
                Activity activity = Find(dayId);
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
                foreach (Activity extra in Extra)
                {
                    if (extra.DayId == dayId && known.Allows(extra.Gate))
                    {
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
            plan.Sort((a, b) => a.InDays.CompareTo(b.InDays));
            return plan;
        }

        public static string BubbleText(bool withEvent, bool withOrders)
        {
            DayPlan today = TodayPlan();
            if (today == null)
            {
                return null;
            }
            string text = DayIcon(today.DayId) + " " + today.Sin;
            if (withEvent && today.Known && !string.IsNullOrEmpty(today.Activity))
            {
                text += "\n" + today.Activity;
            }
            if (withEvent)
            {
                foreach (DayExtra extra in today.Extras)
                {
                    if (extra.Key != TearsKey)
                    {
                        text += "\n" + extra.Text;
                    }
                }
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

        private static string OrdersLine()
        {
            if (OtherMods.ClerkCollects)
            {
                return null;
            }
            List<OrderInfo> orders = Orders.Current();
            if (orders.Count == 0)
            {
                return null;
            }
            int ready = orders.Count(o => o.Finished);
            if (ready > 0)
            {
                return L10n.F("BubbleOrdersReady", ready);
            }
            return null;
        }

        public static string TearsLine(DayPlan today)
        {
            TearsState tears = Tears();
            if (tears == TearsState.Waiting)
            {
                return L10n.T("TearsWaiting");
            }
            DayExtra mine = today?.Extras.FirstOrDefault(x => x.Key == TearsKey);
            if (mine != null && tears == TearsState.Expected)
            {
                return mine.Text;
            }
            return null;
        }

        public static bool QuestDone(string questId)
        {
            try
            {
                GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                return save != null && save.questSystemData != null
                    && save.questSystemData.IsQuestInStatus(questId, QuestStatus.CompletedAndFinished);
            }
            catch
            {
                return false;
            }
        }

        public static TearsState Tears()
        {
            try
            {
                GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                if (save == null || save.questSystemData == null)
                {
                    return TearsState.Unknown;
                }
                if (!save.questSystemData.IsQuestInStatus(GoddessQuest, QuestStatus.CompletedAndFinished))
                {
                    return TearsState.Unknown;
                }
                WorldFacts world = WorldFacts.Read();
                if (world.Error != null)
                {
                    Plugin.LogThrottled("Tears: " + world.Error);
                    return TearsState.Unknown;
                }
                WgoData statue = world.Statue;
                bool blocked = statue != null && statue.GetGameRes("block_tears_spawn") > 0.0f;
                return blocked
                    ? (world.TearsLying ? TearsState.Waiting : TearsState.Blocked)
                    : (world.TearsLying ? TearsState.Waiting : TearsState.Expected);
            }
            catch (Exception e)
            {
                Plugin.LogThrottled("Tears: " + e.Message);
                return TearsState.Unknown;
            }
        }

        public static bool OrdersWorthAWord() => OrdersLine() != null;

        private static bool EveryDayByMod(string activityKey)
        {
            if (activityKey == "ActSermon")
            {
                return OtherMods.SermonEveryDay;
            }
            return activityKey == "ActResurrection" && OtherMods.ResurrectionEveryDay;
        }

        public static List<DayPlan> EveryDayActivities()
        {
            return Plan().Where(d => d.EveryDay && d.Known && !string.IsNullOrEmpty(d.Activity)).ToList();
        }

        public static DayPlan TodayPlan()
        {
            foreach (DayPlan d in Plan())
            {
                if (d.IsToday)
                {
                    return d;
                }
            }
            return null;
        }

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

        public static string[] AllDayIds() => Orders.DayIds();

        public static string DayOf(string activityKey)
        {
            foreach (Activity a in Table)
            {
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

        public static IEnumerable<KeyValuePair<string, string>> MainEntries()
        {
            foreach (Activity a in Table)
            {
                yield return new KeyValuePair<string, string>(a.Key, a.DayId);
            }
        }

        public static IEnumerable<KeyValuePair<string, string>> Entries()
        {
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
