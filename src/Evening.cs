using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace GK2DayPlanner
{
    // The day's jobs the game does not remind the player of in the evening.
    // A job is done once, and after that its reminder is quiet for the rest of
    // that day. Eight kinds, so that turning one off never hides the others:
    //   EveSermon       the sermon (Wrath)
    //   EveCorpses      the nun's corpse question (Wrath)
    //   EveResurrection the resurrection rite (Envy)
    //   EveOrders       a free order slot and an unlocked vendor (Pride)
    //   EvePrMachine    the machine not running (Gluttony)
    //   EveBattle       the battle not fought yet today (Sloth)
    //   EveTears        the two crystals (Lust)
    //   EveRewards      finished orders waiting to be collected, any day but
    //                   Pride, quiet when another mod collects for the player
    internal static class Evening
    {
        // the trigger prefix of the nun's answers to the corpse question
        private const string CorpseAnswer = "nun_asking_about_corpses_";
        // the day and slot the evening reminder was last shown for
        private static int _shownDay = int.MinValue;
        /// <summary>
        /// Kept with _shownDay, so a new slot on the same day can show the reminder again.
        /// </summary>
        private static string _shownSlot;
        // what each kind decided, collected only while Diag is on
        private static List<string> _notes;

        /// <summary>
        /// Does nothing unless a Tick running with Diag on has set _notes.
        /// </summary>
        private static void Note(string kind, string result)
        {
            if (_notes != null) _notes.Add(kind + ": " + result);
        }

        /// <summary>
        /// Absolute days from Orders.AbsDay(). int.MinValue never equals a real day, so nothing
        /// counts as done until a patch sets it.
        /// </summary>
        private static int _sermonDay = int.MinValue;
        private static int _raiseDay = int.MinValue;
        private static int _battleDay = int.MinValue;
        private static int _corpsesDay = int.MinValue;

        /// <summary>
        /// Each patch is tried on its own, so a type or method that cannot be found drops only that
        /// reminder's credit.
        /// </summary>
        public static void Patch(Harmony h)
        {
            // the sermon and the resurrection are credited when they finish
            Post(h, typeof(UIPrayWindowData), "OnPrayFinished", "SermonDone");
            // TypeByName may give null. Post logs that and patches nothing.
            Post(h, AccessTools.TypeByName("GK2.FlowCanvasNodes.Flow_StartResurrection"), "StartResurrection", "RaiseDone");
            // whether the fight was won is read in a prefix, so the finish
            // knows it when it decides which fight counts
            Pre(h, typeof(FightingGameController), "FinishAsWon", "WonPre");
            // Harmony runs every prefix before the original and every postfix after it, so
            // _lastFinishWon is set before BattleDone reads it.
            Pre(h, typeof(FightingGameController), "FinishAsLost", "LostPre");
            Post(h, typeof(FightingGameController), "FinishAsWon", "BattleDone");
            Post(h, typeof(FightingGameController), "FinishAsLost", "BattleDone");
            Post(h, typeof(GlobalEventsSystem), "FireTrigger", "TriggerFired");
        }

        /// <summary>
        /// Unlike Post, a method that cannot be found is skipped without a warning.
        /// </summary>
        private static void Pre(Harmony h, Type t, string method, string patch)
        {
            try
            {
                var mi = t != null ? AccessTools.Method(t, method) : null;
                if (mi != null) h.Patch(mi, prefix: new HarmonyMethod(typeof(Evening), patch));
            }
            catch (Exception e) { Plugin.Log.LogWarning("Evening: patch " + method + ": " + e.Message); }
        }

        private static void Post(Harmony h, Type t, string method, string patch)
        {
            try
            {
                var mi = t != null ? AccessTools.Method(t, method) : null;
                if (mi != null) h.Patch(mi, postfix: new HarmonyMethod(typeof(Evening), patch));
                else Plugin.Log.LogWarning("Evening: " + (t != null ? t.Name : "?") + "." + method + " not found; that reminder reads the game's state only");
            }
            catch (Exception e) { Plugin.Log.LogWarning("Evening: patch " + method + ": " + e.Message); }
        }

        // the sermon is done for today
        private static void SermonDone()
        {
            _sermonDay = Orders.AbsDay();
            Diag.Log("sermon finished on day " + _sermonDay + ": its reminder is done");
        }

        // the resurrection rite is done for today
        private static void RaiseDone()
        {
            _raiseDay = Orders.AbsDay();
            Diag.Log("resurrection ritual finished on day " + _raiseDay + ": its reminder is done");
        }

        // only the Sloth battle quiets the battle reminder for the day
        private static void BattleDone(FightingGameController __instance)
        {
            string id = null;
            // A read that throws leaves id null, which never counts as the Sloth battle.
            try { id = __instance != null ? __instance.CurrentLevelId : null; } catch { }
            // a level id is the map key plus an ordinal (fight_S6_1, fight_AR2_0),
            // so only the keys themselves count
            if (!IsSlothBattle(id))
            {
                if (id != null) Plugin.Log.LogInfo("Evening: fight " + id + " is not the Sloth battle");
                // The reason is for diagnostics only. The tests run in order, so an id that passes
                // MapBattle here is part one of a two-part battle.
                Diag.Log("fight " + id + " finished: ignored by the battle reminder (" + (id == null ? "no level id" : id.StartsWith("sd_floor", StringComparison.Ordinal) ? "Sealed Depths floor" : id.StartsWith("fight_AR", StringComparison.Ordinal) ? "arena" : (id.StartsWith("fight_S", StringComparison.Ordinal) || id.StartsWith("sewer", StringComparison.Ordinal)) ? "sewer brawl" : MapBattle.IsMatch(id) ? "part I of a two-part battle" : "not a map battle") + ")");
                return;
            }
            Diag.Log("fight " + id + " finished: counts as the Sloth battle of day " + Orders.AbsDay());
            // Kept in memory and in the config, so the battle still counts after a restart on the
            // same slot.
            _battleDay = Orders.AbsDay();
            Remember(Plugin.Instance != null ? Plugin.Instance.BattleDoneOn : null, _battleDay);
        }

        // a map battle's level id: fight_, a letter other than S, digits, an
        // underscore and digits
        private static readonly Regex MapBattle = new Regex("^fight_[A-RT-Z][0-9]+_[0-9]+$");
        /// <summary>
        /// Examples: fight_B3_0 matches; fight_S6_1 fails because S is excluded; fight_AR2_0 fails
        /// because AR is two letters.
        /// </summary>
        private static bool IsSlothBattle(string id)
        {
            if (string.IsNullOrEmpty(id) || !MapBattle.IsMatch(id)) return false;
            // a won fight that posts a next fight is only part one of a
            // two-part battle
            try
            {
                FightDef def = GameBalance.Me.GetDataOrNull<FightDef>(id);
                // Only a won fight with a follow-up is part one. A lost one counts, and so does a
                // fight whose definition cannot be read.
                if (def != null && !string.IsNullOrEmpty(def.onWinNextFightId) && _lastFinishWon) return false;
            }
            catch { }
            return true;
        }

        // whether the finishing fight was won, set before the finish runs
        private static bool _lastFinishWon;
        /// <summary>
        /// Set by the prefixes on FinishAsWon and FinishAsLost.
        /// </summary>
        private static void WonPre() { _lastFinishWon = true; }
        private static void LostPre() { _lastFinishWon = false; }

        // the nun's answer to the corpse question; asking back (_ask) is not
        // an answer
        private static void TriggerFired(GlobalEventsSystem.Event.Type type, string id)
        {
            // Only description triggers carry the nun's answers.
            if (type != GlobalEventsSystem.Event.Type.TriggerDescription || id == null) return;
            // The prefix alone would also match the ask-back trigger, so that one is excluded by
            // name.
            if (id.StartsWith(CorpseAnswer, StringComparison.Ordinal) && id != "nun_asking_about_corpses_ask")
            {
                _corpsesDay = Orders.AbsDay();
                Diag.Log("Agatha's corpse answer " + id + " on day " + _corpsesDay + ": its reminder is done");
                Remember(Plugin.Instance != null ? Plugin.Instance.CorpsesDoneOn : null, _corpsesDay);
            }
        }

        public static void Reset()
        {
            // Clears the in-memory days only. The config entries keep their slot-tagged days.
            _corpsesDay = _battleDay = _raiseDay = _sermonDay = int.MinValue;
            _shownDay = int.MinValue; _shownSlot = null;
        }

        public static void Tick(int day, string slot, bool free)
        {
            Plugin p = Plugin.Instance;
            // A negative day means no day is known yet.
            if (p == null || !p.EveningPopup.Value || day < 0) return;
            // once per day and slot, in the evening hours, and on a free day only
            if (day == _shownDay && slot == _shownSlot) return;
            float tod;
            // Repeat wraps the time into [0,1). A failed read returns before the slot is marked,
            // so a later tick tries again.
            try { tod = Mathf.Repeat(MainGame.Instance.GameSave.environmentData.TimeOfDay, 1f); }
            catch { return; }
            // The hour is clamped to 7–23.25. For example, 19 gives 19/24 ≈ 0.792. From 0.99 on
            // (about 23:45) the reminder stays quiet.
            if (tod < Mathf.Clamp(p.EveningHour.Value, 7f, 23.25f) / 24f || tod >= 0.99f) return;
            // Not marked shown yet, so the reminder can still appear once the slot turns free.
            if (!free) return;

            // Marked before Text runs, so a throw in Text is not retried in this slot.
            _shownDay = day; _shownSlot = slot;
            _notes = Diag.On ? new List<string>() : null;
            string text = null;
            // The finally writes the diagnostic line even when Text throws. The exception still
            // reaches the caller.
            try { text = Text(day); }
            finally
            {
                if (_notes != null)
                {
                    Diag.Log("evening reminder day " + day + " (" + (Week.TodayPlan() != null ? Week.TodayPlan().DayId : "?") + "): " + (_notes.Count == 0 ? "no kind applies today" : string.Join("; ", _notes.ToArray())) + " => " + (text == null ? "nothing said" : "said"));
                    _notes = null;
                }
            }
            if (text == null) return;
            Plugin.Log.LogInfo("Evening reminder: " + text.Replace("\n", " / "));
            Thought.Say(text);
        }

        // What still wants doing right now, from the game's own state. Each kind
        // is quiet once done today.
        private static string Text(int day)
        {
            // Without a plan for today there is nothing to say.
            Plugin p = Plugin.Instance; DayPlan plan = Week.TodayPlan(); if (plan == null) return null;
            List<string> say = new List<string>();

            switch (plan.DayId)
            {
                case "day_wrath":
                    // the sermon, on a known day that no other mod opens every day,
                    // while it is ready and not done today
                    if (p.EveSermon.Value && plan.Known && !plan.EveryDay && _sermonDay != day && Res("sermon_ready") >= 1f)
                    {
                        say.Add(L10n.F("EveSermon", plan.Sin));
                    }
                    // This repeats the reminder's tests in the same order, so the log names the
                    // first one that kept it quiet.
                    Note("sermon", !p.EveSermon.Value ? "off (switch)"
                        : !plan.Known || plan.EveryDay ? "quiet (not known yet, or another mod opens it every day)"
                        : _sermonDay == day ? "quiet (done today)"
                        : Res("sermon_ready") < 1f ? "quiet (sermon_ready is 0)" : "reminded");
                    // the corpse question, while it is offered and not answered today
                    if (p.EveCorpses.Value && _corpsesDay != day && !Remembered(p.CorpsesDoneOn, day))
                    {
                        // An ActCorpses extra in today's plan means the question is on offer.
                        if (plan.Extras.Exists(delegate (DayExtra x) { return x.Key == Week.CorpsesKey; }))
                        {
                            say.Add(L10n.F("EveCorpses", plan.Sin));
                        }
                    }
                    Note("corpse count", !p.EveCorpses.Value ? "off (switch)"
                        : (_corpsesDay == day || Remembered(p.CorpsesDoneOn, day)) ? "quiet (answered today)"
                        : !plan.Extras.Exists(delegate (DayExtra x) { return x.Key == Week.CorpsesKey; }) ? "quiet (not offered)" : "reminded");
                    break;
                case "day_envy":
                    // the resurrection rite, the way the sermon is: a known day,
                    // power left and not done today
                    if (p.EveResurrection.Value && plan.Known && !plan.EveryDay && _raiseDay != day && Res("resurrection_has_power") >= 1f)
                    {
                        say.Add(L10n.F("EveResurrection", plan.Sin));
                    }
                    Note("resurrection", !p.EveResurrection.Value ? "off (switch)"
                        : !plan.Known || plan.EveryDay ? "quiet (not known yet, or another mod opens it every day)"
                        : _raiseDay == day ? "quiet (done today)"
                        : Res("resurrection_has_power") < 1f ? "quiet (no power)" : "reminded");
                    break;
                case "day_pride":
                    // free order slots, while the board is open and a vendor is
                    // unlocked
                    if (p.EveOrders.Value && Res("chalk_board_enabled") >= 1f && Orders.UnlockedVendors().Count > 0)
                    {
                        int free = Orders.FreeSlots();
                        if (free > 0)
                        {
                            // {0} is the sin and {1} the number of free slots.
                            say.Add(string.Format(L10n.T("EveOrders"), plan.Sin, free));
                        }
                    }
                    Note("orders", !p.EveOrders.Value ? "off (switch)"
                        : Res("chalk_board_enabled") < 1f ? "quiet (board closed)"
                        : Orders.UnlockedVendors().Count == 0 ? "quiet (no vendor unlocked)"
                        : Orders.FreeSlots() > 0 ? "reminded (" + Orders.FreeSlots() + " free)" : "quiet (no free slot)");
                    break;
                // A failed read counts as running (see PrMachineRunning), so an unknown state says
                // nothing.
                case "day_gluttony":
                    // a machine that is not switched on is a job not started
                    if (p.EvePrMachine.Value && plan.Known && !PrMachineRunning())
                    {
                        say.Add(L10n.F("EvePrMachine", plan.Sin));
                    }
                    Note("PR machine", !p.EvePrMachine.Value ? "off (switch)"
                        : !plan.Known ? "quiet (not known yet)"
                        : (PrMachineRunning() ? "quiet (running)" : "reminded"));
                    break;
                // The in-memory day and the config entry both count, so a battle fought before a
                // restart still quiets it.
                case "day_sloth":
                    // the battle, while one is offered (battle_ready) and none has
                    // been fought today
                    if (p.EveBattle.Value && plan.Known && _battleDay != day && !Remembered(p.BattleDoneOn, day) && Res("battle_ready") >= 1f)
                    {
                        say.Add(L10n.F("EveBattle", plan.Sin));
                    }
                    Note("battle", !p.EveBattle.Value ? "off (switch)"
                        : !plan.Known ? "quiet (not known yet)"
                        : (_battleDay == day || Remembered(p.BattleDoneOn, day)) ? "quiet (battle done today)"
                        : Res("battle_ready") < 1f ? "quiet (battle_ready is 0, no fight offered)" : "reminded");
                    break;
                case "day_lust":
                    // quiet once both crystals are picked up
                    if (p.EveTears.Value && Week.Tears() == Week.TearsState.Waiting)
                    {
                        say.Add(L10n.T("EveTears"));
                    }
                    Note("crystals", !p.EveTears.Value ? "off (switch)"
                        : Week.Tears() != Week.TearsState.Waiting ? "quiet (" + Week.Tears() + ")" : "reminded");
                    break;
            }

            // Finished orders waiting to be collected, on any day but Pride, whose
            // orders line counts them.
            if (plan.DayId != "day_pride" && p.EveRewards.Value && !OtherMods.ClerkCollects)
            {
                // Counts only orders marked Finished in the current list.
                int done = Orders.Current().FindAll(delegate (OrderInfo o) { return o.Finished; }).Count;
                if (done > 0) say.Add(L10n.F("EveRewards", done));
                Note("order rewards", done > 0 ? "reminded (" + done + " waiting)" : "quiet (none waiting)");
            }
            else Note("order rewards", plan.DayId == "day_pride" ? "quiet (the Pride orders line counts them)"
                : !p.EveRewards.Value ? "off (switch)" : "quiet (Clerk Desk's clerk collects them)");

            // Day icon, then one line per kind. For example, two kinds give "<icon> A\nB". Null
            // keeps Tick silent.
            return say.Count > 0 ? (Week.DayIcon(plan.DayId) + " " + string.Join("\n", say.ToArray())) : null;
        }

        // once per playthrough and day, told apart by the slot's key
        private static void Remember(ConfigEntry<string> entry, int day)
        {
            // The value is "<slot key>|<day>", such as "<slot key>|12". One day per entry:
            // remembering a new day replaces the old one. A negative day is never stored.
            try { if (entry != null && day >= 0) entry.Value = GameApi.SlotKey() + "|" + day; } catch { }
        }
        private static bool Remembered(ConfigEntry<string> entry, int day)
        {
            // Matches only the exact slot key and day, so another playthrough's entry never
            // counts.
            try { return entry != null && day >= 0 && entry.Value == GameApi.SlotKey() + "|" + day; } catch { return false; }
        }

        private static float Res(string id)
        {
            // Any failure reads as 0, which keeps every reminder that needs a value of at least 1
            // quiet.
            try { return MainGame.PlayerData.GetRes(id, 0f); } catch { return 0f; }
        }

        // the machine is running while panic_reduction_duration is above zero.
        // Where it cannot be read the evening stays quiet, since a reminder that
        // is wrong about the machine is worse than one that is missing.
        private static bool PrMachineRunning()
        {
            // A positive duration settles it without scanning the world.
            if (Res("panic_reduction_duration") > 0f) return true;
            // where the duration reads idle, the machine's craft component is
            // asked as well; where that read fails the machine counts as running
            try
            {
                // Every scene's objects are searched. A machine that has started or holds a
                // current craft element counts as running.
                foreach (GameSceneData g in MainGame.Instance.GameSave.worldData.gameSceneDataList)
                    if (g != null && g.wgoDataList != null)
                        foreach (WgoData w in g.wgoDataList)
                            if (w != null && !string.IsNullOrEmpty(w.id) && w.id.StartsWith(WorldFacts.PrMachinePrefix))
                            {
                                CraftComponent cc = w.CraftComponent;
                                if (cc != null && (cc.IsStarted || cc.CurrentCraftElement != null)) return true;
                            }
            }
            catch (Exception e) { Plugin.LogThrottled("Evening: PR machine: " + e.Message); return true; }
            // No machine was found busy, so the reminder may show.
            return false;
        }
    }
}
