/*
 * Reads the game's week calendar and its vendor order slots from the loaded save and turns them
 * into plain values: day ids ordered by their numeric constant, today's position, how many days
 * until a given day, and one OrderInfo record per readable order. Failures inside game calls are
 * caught and become neutral results such as -1, null, an empty string, zero or an empty list, so
 * callers must treat those as "unknown". Each order record also gathers matching items from the
 * warehouse and cellar pallets, the evaluated reward, and the vendor's display name and portrait.
 * Nothing is cached, so every call re-reads the live game state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HarmonyLib;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using LazyBearTechnology;

namespace GK2DayPlanner
{
    // Reads the game's week calendar and the town's vendor orders.
    internal static class Orders
    {
        /// <summary>
        /// OrderDayToday resolves this id through DayNumberOf, so it must name a day constant whose
        /// value lies in 1..WeekLength, or that check never succeeds.
        /// </summary>
        public const string OrderDay = "day_pride";
        // Days in the game's week.
        public const int WeekLength = 6;

        // Which day ids exist, from the game's constants.
        public static string[] DayIds() { try { return LazyConsts.ConstDefs.AllDays ?? new string[0]; } catch { return new string[0]; } }

        // Day n (1..6) of the week, from the day's own constant.
        public static int DayNumberOf(string dayId)
        {
            if (string.IsNullOrEmpty(dayId)) return -1;
            try
            {
                ConstDef def = ConstDef.Get(dayId);
                if (def == null) return -1;
                int n = def.IntValue;
                // A missing constant, a thrown lookup or a value outside 1..WeekLength all give
                // -1, which every caller here reads as unknown.
                return (n >= 1 && n <= WeekLength) ? n : -1;
            }
            catch { return -1; }
        }
        // Today's 1..6 position, taken from the game's calendar.
        public static int Today()
        {
            try { EnvironmentData env = Env(); return env == null ? -1 : env.CurrentDayNumber; }
            catch { return -1; }
        }
        /// <summary>
        /// Returns env.Day rather than CurrentDayNumber, with -1 when no environment data is loaded
        /// or the read throws.
        /// </summary>
        public static int AbsDay()
        {
            try { EnvironmentData env = Env(); return env == null ? -1 : env.Day; }
            catch { return -1; }
        }
        public static string TodayId()
        {
            int n = Today();
            if (n < 0) return null;
            string[] all = DayIds();
            // The first id in AllDays whose number matches wins, so if two ids share a number,
            // their order in the constants decides the result.
            for (int i = 0; i < all.Length; i++) if (DayNumberOf(all[i]) == n) return all[i];
            return null;
        }
        // The week, Monday first, regardless of which day is open.
        public static List<string> Week()
        {
            List<string> week = new List<string>();
            // Sized WeekLength + 1 so that slot n holds day n and slot 0 stays unused. A later id
            // with the same number overwrites an earlier one. Numbers with no id leave gaps that
            // are skipped, so the list can be shorter than six.
            string[] byNumber = new string[WeekLength + 1];
            string[] all = DayIds();
            for (int i = 0; i < all.Length; i++)
            {
                int n = DayNumberOf(all[i]);
                if (n >= 1 && n <= WeekLength) byNumber[n] = all[i];
            }
            for (int n = 1; n <= WeekLength; n++) if (byNumber[n] != null) week.Add(byNumber[n]);
            return week;
        }
        // 0 means due today, 1 tomorrow, and so on; -1 if unknown.
        public static int DaysUntil(string dayId)
        {
            int today = Today(), target = DayNumberOf(dayId);
            if (today < 0 || target < 0) return -1;
            if (target == today) return 0;
            // Tomorrow: the game's own notion, otherwise the simple week step.
            int tomorrow = today % WeekLength + 1;
            try { EnvironmentData env = Env(); if (env != null) tomorrow = env.NextDayNumber; } catch { }
            // An out-of-range NextDayNumber would break the modular arithmetic below, so it falls
            // back to the plain step. For example, with today 6 the step is 6 % 6 + 1 = 1.
            if (tomorrow < 1 || tomorrow > WeekLength) tomorrow = today % WeekLength + 1;
            // Adding WeekLength keeps C#'s remainder non-negative, so the result is always in
            // 1..6. For example, with today 6, tomorrow 1 and target 3, the result is 1 + 2 = 3.
            // With today 2, the game reporting tomorrow as 4 and target 3, the result is 1 + ((-1
            // % 6) + 6) % 6 = 6.
            return 1 + (((target - tomorrow) % WeekLength) + WeekLength) % WeekLength;
        }
        /// <summary>
        /// This is true only when both today and OrderDay resolve to numbers and those numbers are
        /// equal.
        /// </summary>
        public static bool OrderDayToday() { return DaysUntil(OrderDay) == 0; }
        // The game's icon-font glyph for a day.
        public static string DayIcon(string dayId)
        {
            if (string.IsNullOrEmpty(dayId)) return "";
            // Falls back to an empty string so callers can concatenate the glyph without a null
            // check.
            try { return UnityEngine.UI.UIExtensions.FontIcon(dayId); }
            catch { return ""; }
        }

        /// <summary>
        /// Follows MainGame.Instance to the save's environmentData and returns null at the first
        /// missing link. It has no catch of its own, so its callers wrap it.
        /// </summary>
        static EnvironmentData Env()
        {
            MainGame g = MainGame.Instance;
            GameSave save = g != null ? g.GameSave : null;
            return save == null ? null : save.environmentData;
        }

        // Current vendor orders, one entry for each slot holding an order for an item.
        public static List<OrderInfo> Current()
        {
            List<OrderInfo> list = new List<OrderInfo>();
            try
            {
                MainGame g = MainGame.Instance;
                GameSave save = g != null ? g.GameSave : null;
                VendorSystem vs = save != null ? save.vendorSystem : null;
                if (vs == null) return list;
                // Each tuple pairs an order's data with its vendor, and the index in this list is
                // treated as the order slot.
                List<System.ValueTuple<VendorOrderData, Vendor>> all = vs.GetCurrentOrders();
                if (all == null) return list;
                for (int i = 0; i < all.Count; i++)
                {
                    VendorOrderData data = all[i].Item1;
                    Vendor vendor = all[i].Item2;
                    if (data == null) continue;
                    VendorOrderDef def = null;
                    // If the cast or the Definition read throws, def stays null and the entry is
                    // skipped below.
                    try { def = ((ObjectLinkedToDefinition<VendorOrderDef>)data).Definition; } catch { }
                    if (def == null || string.IsNullOrEmpty(def.itemId)) continue;
                    OrderInfo o = new OrderInfo();
                    // Slot keeps the index from GetCurrentOrders even when earlier entries were
                    // skipped, so Slot values can have gaps.
                    o.Slot = i;
                    o.ItemId = def.itemId;
                    o.Need = def.count;
                    o.Urgent = def.isUrgent;
                    o.Finished = data.State == VendorOrderState.FINISHED;
                    o.Delivered = Delivered(data);
                    o.OnPallets = OnPallets(def.itemId);
                    o.Reward = Reward(def);
                    // Without a vendor, VendorId, VendorName and Portrait keep their defaults.
                    if (vendor != null)
                    {
                        o.VendorId = ((ObjectLinkedToDefinition<VendorDef>)vendor).id;
                        o.VendorName = VendorName(vendor);
                        o.Portrait = Portrait(vendor);
                    }
                    list.Add(o);
                }
            }
            catch (Exception e) { Plugin.Log.LogWarning("Orders: " + e.Message); }
            return list;
        }

        // How many of the town's order slots are free: a slot with no order, or
        // with a finished one, counts as free.
        public static int FreeSlots()
        {
            int free = 0;
            try
            {
                // There are no null checks on this chain, so a missing game or save throws, is
                // logged below, and gives 0.
                VendorSystem vs = MainGame.Instance.GameSave.vendorSystem;
                List<System.ValueTuple<VendorOrderData, Vendor>> all = vs != null ? vs.GetCurrentOrders() : null;
                if (all == null) return 0;
                foreach (System.ValueTuple<VendorOrderData, Vendor> slot in all)
                {
                    VendorOrderData data = slot.Item1;
                    if (data == null) { free++; continue; }
                    // A state that cannot be read counts as occupied.
                    try { if (data.State == VendorOrderState.FINISHED) free++; }
                    catch { }
                }
            }
            catch (Exception e) { Plugin.Log.LogWarning("Order slots: " + e.Message); }
            return free;
        }

        static int Delivered(VendorOrderData data)
        {
            // A negative count is reported as 0 delivered.
            try { return Math.Max(0, data.Count); } catch { return 0; }
        }

        static int Reward(VendorOrderDef def)
        {
            // The reward is evaluated anew on every call, and a missing reward counts as 0.
            try { return def.happinessReward != null ? def.happinessReward.EvaluateInt() : 0; }
            catch { return 0; }
        }

        // Items of a kind on the town pallets of the warehouse and the warehouse cellar.
        const string WarehouseZone = "warehouse", CellarZone = "warehouse_cellar";
        /// <summary>
        /// A zone that is missing or fails to count adds 0, so the total is whatever both zones
        /// could report.
        /// </summary>
        public static int OnPallets(string itemId)
        {
            int n = 0;
            try
            {
                WorldData world = MainGame.WorldData;
                if (world == null) return 0;
                n += Count(world.GetWorldZoneDataById(WarehouseZone), itemId);
                n += Count(world.GetWorldZoneDataById(CellarZone), itemId);
            }
            catch { }
            return n;
        }
        static int Count(WorldZoneData zone, string itemId)
        {
            try { return zone == null ? 0 : zone.CountItemsOnTownPalettes(itemId); }
            catch { return 0; }
        }

        // The vendor's localized name; failing that, the localized name of its town
        // building at its current tier (or its first one); failing that, its id.
        public static string VendorName(Vendor vendor)
        {
            if (vendor == null) return null;
            string id = ((ObjectLinkedToDefinition<VendorDef>)vendor).id;
            string s = GameApi.L(id);
            // GameApi.L handing back the key itself is treated as having no translation.
            if (!string.IsNullOrEmpty(s) && s != id) return s;
            try
            {
                // A tier below 1 is raised to 1, so such a vendor is named after its first
                // building.
                int tier = Math.Max(1, vendor.CurTier);
                List<TownBuildingDef> defs = GameBalance.Me.townBuildingDefs;
                if (defs != null)
                {
                    string candidate = null, atTier = null;
                    int seen = 0;
                    foreach (TownBuildingDef d in defs)
                    {
                        if (d == null || d.vendorId != id) continue;
                        seen++;
                        if (candidate == null) candidate = ((BalanceBaseObject)d).id;
                        // Buildings are matched in list order. For example, with buildings A, B
                        // and C for this vendor, tier 2 picks B, while tier 5 matches none and
                        // falls back to A.
                        if (seen == tier) { atTier = ((BalanceBaseObject)d).id; break; }
                    }
                    string use = atTier ?? candidate;
                    if (use != null)
                    {
                        string tname = GameApi.L(use);
                        if (!string.IsNullOrEmpty(tname) && tname != use) return tname;
                    }
                }
            }
            catch { }
            // This is the last fallback, so the raw id is returned whenever neither lookup yields
            // a translated name.
            return id;
        }

        // The game's own portrait for a vendor, straight from the definition.
        static Sprite Portrait(Vendor vendor)
        {
            // Any failure in the cast or the definition read leaves the order without a portrait.
            try { VendorDef d = ((ObjectLinkedToDefinition<VendorDef>)vendor).Definition; return d != null ? d.Icon : null; }
            catch { return null; }
        }

        // A copy of the vendors unlocked for orders.
        public static List<string> UnlockedVendors()
        {
            try
            {
                MainGame g = MainGame.Instance;
                GameSave save = g != null ? g.GameSave : null;
                KnowledgeSystem ks = save != null ? save.knowledgeSystem : null;
                List<string> src = ks != null ? ks.unlockedVendorsForOrders : null;
                // The result is a new list, so changes to it do not reach the knowledge system's
                // own list.
                return src != null ? new List<string>(src) : new List<string>();
            }
            catch { return new List<string>(); }
        }
    }
}
