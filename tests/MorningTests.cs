/*
 * Tests the morning thought. It appears after a new day, or after a delay once a save loads, and
 * only once per save slot and day. It waits for the set hour, for no big window such as the map to
 * be active, and for the player to have control. Settings can keep an empty day quiet, drop the
 * events so only the day's name is left, or open the week panel instead of the speech bubble.
 */
using GK2ThoughtfulWeek.Example;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class MorningTests : PluginTest
    {
        [Fact]
        public void A_new_day_brings_the_morning_thought()
        {
            LoadQuiet();
            Host.NewDay();
            // Half a second of frames after NewDay lets the pending thought fire.
            Host.Run(0.5f);
            // Lust, 06:00, with the finished order waiting at the board.
            Assert.Equal("(day_lust) Lust\nAn order is ready to hand in", GameHost.LastThought);
        }

        [Fact]
        public void A_loaded_save_gets_its_thought_after_the_delay_once_per_slot_and_day()
        {
            Host.Load();
            // Nothing is said after two seconds but the thought is there after four, so the load
            // delay ends in between. The later five seconds add nothing because this slot and day
            // are already marked.
            Host.Run(2f);
            Assert.Empty(Bubble.Said);
            Host.Run(2f);
            Assert.Equal("(day_pride) Pride\nTown orders\nAn order is ready to hand in", GameHost.LastThought);
            Host.Run(5f);
            Assert.Single(Bubble.Said);
            // Another slot is another playthrough.
            Host.Game.SaveSlotData.slotName = "slot2";
            Host.Run(4f);
            Assert.Equal(2, Bubble.Said.Count);
        }

        [Fact]
        public void The_thought_waits_for_the_morning_hour_a_free_player_and_a_closed_big_window()
        {
            LoadQuiet();
            Host.NewDay();
            // 0.5 is 00:30 on the clock, and the trailing comment puts the morning hour at 01:12,
            // which is 1.2 hours, the Hour default asserted in SettingsTests.
            Host.SetHour(0.5f);
            Host.Run(0.5f);
            Assert.Empty(Bubble.Said);                      // 00:30, before 01:12

            Host.SetHour(2f);
            var map = new UnityEngine.GameObject("Map").AddComponent<UIMapWindow>();
            LazyWindowsStackController.ActiveWindow = map;
            Host.Run(0.5f);
            Assert.Empty(Bubble.Said);                      // the map is open
            LazyWindowsStackController.ActiveWindow = null;

            // Clearing PlayerControllable is how this test has a cutscene take the player. The
            // flag is set back before the final run, which then speaks.
            MainGame.PlayerController.TakenControl.SetFlag(TakenControlType.PlayerControllable, false);
            Host.Run(0.5f);
            Assert.Empty(Bubble.Said);                      // a cutscene has the player
            MainGame.PlayerController.TakenControl.SetFlag(TakenControlType.PlayerControllable, true);

            Host.Run(0.5f);
            Assert.Single(Bubble.Said);
        }

        [Fact]
        public void Only_when_something_to_do_keeps_quiet_on_an_empty_day_and_ShowEvents_off_names_the_day()
        {
            LoadQuiet();
            Setting<bool>("1 Morning", "OnlyWhenSomethingToDo").Value = true;
            // Clearing the orders removes the finished order that otherwise gives the Lust morning
            // a line, as in the first test.
            Host.Save.vendorSystem.orders.Clear();
            Host.NewDay();                                  // Lust: nothing known, no order
            Host.Run(0.5f);
            Assert.Empty(Bubble.Said);

            Setting<bool>("1 Morning", "OnlyWhenSomethingToDo").Value = false;
            Setting<bool>("1 Morning", "ShowEvents").Value = false;
            Host.SetDay(1, 8, 6f);
            Host.NewDay();
            // NewDay runs between the two SetDay calls, so this is a fresh day. With ShowEvents
            // off, the expected text is just the day's icon and name.
            Host.SetDay(1, 9, 6f);                          // Pride again, a week later
            Host.Run(0.5f);
            Assert.Equal("(day_pride) Pride", GameHost.LastThought);
        }

        [Fact]
        public void OpenPanel_opens_the_week_instead_of_the_bubble()
        {
            LoadQuiet();
            Setting<bool>("1 Morning", "OpenPanel").Value = true;
            Host.NewDay();
            Host.Run(0.5f);
            Assert.Empty(Bubble.Said);
            Assert.True(WindowOpen);
        }
    }

    // A window of the game's that the morning waits for.
    public class UIMapWindow : LazyWidgetBase { }
}
