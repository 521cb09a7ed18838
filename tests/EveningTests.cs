/*
 * Runs the evening reminder through the test host. Each test sets up the save and player
 * resources, loads the plugin quietly, moves the clock to 17:30 on a chosen weekday, and checks
 * the thought shown or how many bubbles were said. The constructor takes the second vendor order
 * out of the save. Only the rewards test puts it back, so only that test sees a finished order.
 * ClerkDesk.Trip at the end returns whatever answer the last test sets.
 */
using BepInEx.Bootstrap;
using GK2ThoughtfulWeek.Example;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class EveningTests : PluginTest
    {
        // The finished order waits only where a test puts it back.
        private readonly (VendorOrderData, Vendor) _finished;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with orders[1] removed;
        /// the removed tuple is kept in _finished so one test can add it back.
        /// </summary>
        public EveningTests()
        {
            _finished = Host.Save.vendorSystem.orders[1];
            Host.Save.vendorSystem.orders.RemoveAt(1);
        }

        /// <summary>
        /// 17.5 hours is 17:30. The 0.3 s run gives the reminder a chance to fire at that hour.
        /// </summary>
        private void Evening(int dayOfWeek, int absDay = 1)
        {
            Host.SetDay(dayOfWeek, absDay, 17.5f);
            Host.Run(0.3f);
        }

        [Fact]
        public void Pride_evening_reminds_of_the_free_order_slots_once()
        {
            LoadQuiet();
            Evening(1);
            // Weekday 1 is Pride, so the thought starts with the day_pride key; the one free slot
            // is counted from the orders left after the constructor removed one.
            Assert.Equal("(day_pride) Pride is nearly over: free order slots: 1", GameHost.LastThought);
            Host.Run(2f);
            Assert.Single(Bubble.Said);
        }

        [Fact]
        public void The_sermon_and_the_corpse_count_are_quiet_once_done()
        {
            // The corpse delivery quest is finished and a sermon is ready, so the evening depends
            // on whether a prayer and the corpse answer came first.
            Host.Save.questSystemData.quests["51_crossroad_fixed_corpse_delivery"] = QuestStatus.CompletedAndFinished;
            MainGame.PlayerData.res["sermon_ready"] = 1f;
            LoadQuiet();
            Host.SetDay(5, 1, 12f);
            // A prayer finished at noon of day 5 means the Wrath evening leaves out the no-sermon
            // part, while the corpse line is still said.
            new UIPrayWindowData().OnPrayFinished();
            GlobalEventsSystem.FireTrigger(GlobalEventsSystem.Event.Type.TriggerDescription, "nun_asking_about_corpses_ask");
            Evening(5);
            Assert.DoesNotContain("no sermon", GameHost.LastThought);
            Assert.Contains(GK2DayPlanner.L10n.F("EveCorpses", "Wrath"), GameHost.LastThought);

            // A week later the answer is given before the evening.
            Host.SetDay(5, 7, 12f);
            // The corpse answer and the prayer both come before this evening, so nothing is left
            // to say and Bubble.Said keeps only the entry from day 1.
            GlobalEventsSystem.FireTrigger(GlobalEventsSystem.Event.Type.TriggerDescription, "nun_asking_about_corpses_10");
            new UIPrayWindowData().OnPrayFinished();
            Evening(5, 7);
            Assert.Single(Bubble.Said);
        }

        [Fact]
        public void The_resurrection_the_machine_and_the_crystals_each_have_their_day()
        {
            // Three reminders are set up for different weekdays: the resurrection on day 4 (Envy),
            // the machine on day 3 (Gluttony) and the goddess tears on day 2.
            Host.Save.knowledgeSystem.visitedWorldZones.Add("resurrection");
            Host.Save.knowledgeSystem.unlockedBuildings.Add("panic_reduction_machine_1");
            Host.Save.questSystemData.quests["63_swamp_goddess_speak"] = QuestStatus.CompletedAndFinished;
            Host.Save.worldData.gameSceneDataList[0].wgoDataList.Add(new WgoData { id = "goddess_tears" });
            MainGame.PlayerData.res["resurrection_has_power"] = 1f;
            LoadQuiet();

            Evening(4, 1);
            Assert.Contains(GK2DayPlanner.L10n.F("EveResurrection", "Envy"), GameHost.LastThought);
            Host.SetDay(4, 2, 12f);
            // A resurrection started at noon of that day leaves the evening silent, so the count
            // stays at one.
            new GK2.FlowCanvasNodes.Flow_StartResurrection().StartResurrection();
            Evening(4, 2);
            Assert.Single(Bubble.Said);

            Evening(3, 3);
            Assert.Contains(GK2DayPlanner.L10n.F("EvePrMachine", "Gluttony"), GameHost.LastThought);
            // Once panic_reduction_duration is set, the next day-3 evening says nothing, so the
            // count reaches only two.
            MainGame.PlayerData.res["panic_reduction_duration"] = 5f;
            Evening(3, 4);
            Assert.Equal(2, Bubble.Said.Count);

            Evening(2, 5);
            Assert.Contains(GK2DayPlanner.L10n.T("EveTears"), GameHost.LastThought);
            // Clearing the scene's objects removes goddess_tears, so the following day-2 evening
            // stays silent.
            Host.Save.worldData.gameSceneDataList[0].wgoDataList.Clear();
            Evening(2, 6);
            Assert.Equal(3, Bubble.Said.Count);
        }

        [Theory]
        [InlineData("fight_S6_1", false, false)]   // a sewer brawl is no map battle
        [InlineData("fight_B3_0", true, false)]    // part one of a two-part battle, won
        [InlineData("fight_B3_0", false, true)]    // lost: that is the battle of the day
        [InlineData("fight_B3_1", true, true)]
        public void Only_a_map_battle_fought_out_counts_for_Sloth(string level, bool won, bool counts)
        {
            // Only fight_B3_0 is an active map fight icon. Per the inline cases, a lost first part
            // or the won second part counts, while a won first part and the sewer fight do not.
            Host.Save.knowledgeSystem.activeMapFightIcons.Add("fight_B3_0");
            MainGame.PlayerData.res["battle_ready"] = 1f;
            LoadQuiet();
            Host.SetDay(6, 1, 12f);
            Host.Fight.CurrentLevelId = level;
            if (won) Host.Fight.FinishAsWon(); else Host.Fight.FinishAsLost();
            Evening(6);
            // When counts is true the Sloth reminder must stay silent, so the count must not be
            // one. When it is false exactly one bubble is expected.
            Assert.True(!counts == (Bubble.Said.Count == 1), Log);
        }

        [Fact]
        public void A_battle_fought_today_still_counts_after_a_restart()
        {
            Host.Save.knowledgeSystem.activeMapFightIcons.Add("fight_B3_1");
            MainGame.PlayerData.res["battle_ready"] = 1f;
            LoadQuiet();
            Host.SetDay(6, 1, 12f);
            Host.Fight.CurrentLevelId = "fight_B3_1";
            Host.Fight.FinishAsWon();
            // The plugin is unloaded and Evening.Reset is called before loading again. The battle
            // won earlier that day must still keep the evening silent.
            Host.Unload();
            GK2DayPlanner.Evening.Reset();
            Host.Load();
            Evening(6);
            Assert.Empty(Bubble.Said);
        }

        [Fact]
        public void Rewards_wait_any_day_but_Pride_and_keep_quiet_while_Clerk_Desk_collects()
        {
            // Putting the finished order back leaves one reward to collect; day 2 is Lust, and the
            // thought names that one reward.
            Host.Save.vendorSystem.orders.Add(_finished);
            LoadQuiet();
            Evening(2);
            Assert.Equal("(day_lust) " + GK2DayPlanner.L10n.F("EveRewards", 1), GameHost.LastThought);

            // Clerk Desk is looked for once a run: this run has it.
            Chainloader.PluginInfos["gk2.ClerkDesk"] = new BepInEx.PluginInfo();
            // Clearing the static _clerkLooked makes the next evening look for Clerk Desk again,
            // now that it is listed in PluginInfos.
            SetStatic(typeof(GK2DayPlanner.OtherMods), "_clerkLooked", false);
            ClerkDesk.Trip.Answer = "collecting";
            UnityEngine.Time.unscaledTime += 10f;
            Evening(2, 2);
            // Answer is a static shared by all tests, so it is set back to "off" straight after
            // the evening that needed "collecting".
            ClerkDesk.Trip.Answer = "off";
            Assert.Single(Bubble.Said);
        }
    }
}

namespace ClerkDesk
{
    // The Clerk Desk mod's answer to why its clerk does not collect (here: it does).
    public static class Trip
    {
        /// <summary>
        /// Null until a test sets it; WhyNot returns it unchanged.
        /// </summary>
        public static string Answer;
        public static string WhyNot() { return Answer; }
    }
}
