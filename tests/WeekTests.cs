/*
 * Checks the week table and what is built from it. A one-time check at start compares the table
 * with the game's texts, day-bound logic and quests, then logs either a match count or each
 * difference. The Ahead list wraps past the end of the week. The Goddess's crystals depend on a
 * finished quest, a statue in the first scene and its block flag.
 */
using GK2DayPlanner;
using GK2ThoughtfulWeek.Example;
using UnityEngine;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class WeekTests : PluginTest
    {
        /// <summary>
        /// WeekCheck marks itself done in a static field, so each test clears it before loading to
        /// get a fresh check, then runs a second of frames for it to log.
        /// </summary>
        private void RunCheck()
        {
            SetStatic(typeof(WeekCheck), "_done", false);   // once a run: this is a new run
            LoadQuiet();
            Host.Run(1f);
        }

        [Fact]
        public void The_week_check_finds_the_table_matching_the_games_data()
        {
            RunCheck();
            Assert.Contains("Week check: the week table matches the game's data (69 checks)", Log);
        }

        [Fact]
        public void The_week_check_names_each_difference()
        {
            LazyBearTechnology.LLBase.Texts["tut_sermons_day"] = "Sermons are held on (day_sloth).";
            // The game's definition is removed and replaced with one on day_envy at 0.95. Per the
            // comment below, that opens on Wrath, so the check reports day_wrath against the
            // table's Envy.
            Host.Balance.gameLogicsDefs.RemoveAll(d => d.id == "restore_power_switch_energy");
            // Opened at the end of Envy, so on Wrath: not the table's Envy.
            Host.Logic("restore_power_switch_energy", "day_envy", 0.95f, "SetPPar(\"resurrection_has_power\", 1)");
            // An unknown day-bound logic is reported with its id, its day, its time to two
            // decimals and its script.
            Host.Logic("day_lust_fair", "day_lust", 0.5f, "SetPPar(\"fair\", 1)");
            Host.Balance.questDefs.RemoveAll(q => q.id == "34_port_looters_book");
            RunCheck();
            Assert.Contains("Week check: ActSermon: the table says day_wrath, the game's text tut_sermons_day says day_sloth", Log);
            Assert.Contains("Week check: ActResurrection: the table says day_envy, the game opens resurrection_has_power on day_wrath", Log);
            Assert.Contains("Week check: the game has new day-bound logic the table doesn't know: day_lust_fair on day_lust at 0.50 (SetPPar(\"fair\", 1))", Log);
            Assert.Contains("Week check: quest 34_port_looters_book (a gate of the table) is gone", Log);
            // There are four differences: the sermon text, the resurrection day, the unknown logic
            // and the missing quest. The total goes from 69 to 70 because the added logic is one
            // more check.
            Assert.Contains("Week check: 4 of 70 checks differ from the game's data", Log);
        }

        [Fact]
        public void The_days_ahead_count_across_the_weeks_end()
        {
            LoadQuiet();
            Host.SetDay(5, 5, 10f);                         // Wrath
            Host.Press(KeyCode.F3);
            // From Wrath, tomorrow is Sloth and the list wraps past the week's end to Pride in 2
            // days and Lust in 3.
            Assert.Contains("Ahead\ntomorrow  (day_sloth) Sloth\nin 2 d.  (day_pride) Pride: Town orders\nin 3 d.  (day_lust) Lust", WindowText);
        }

        [Fact]
        public void The_Goddesss_crystals_are_expected_on_Envy_waiting_any_day_and_quiet_while_blocked()
        {
            // A finished goddess quest and a statue in the first scene must both be present for
            // the crystals line.
            Host.Save.questSystemData.quests["63_swamp_goddess_speak"] = QuestStatus.CompletedAndFinished;
            var statue = new WgoData { id = "npc_goddess_statue" };
            var scene = Host.Save.worldData.gameSceneDataList[0].wgoDataList;
            scene.Add(statue);
            LoadQuiet();
            Host.SetDay(4, 4, 10f);                         // Envy
            Host.Press(KeyCode.U);
            Assert.Contains("\n" + L10n.T("ActTears"), GameHost.LastThought);

            // Setting block_tears_spawn on the statue removes the line, even on Envy.
            statue.res["block_tears_spawn"] = 1f;
            Host.Press(KeyCode.U);
            Assert.DoesNotContain(L10n.T("ActTears"), GameHost.LastThought);

            // A goddess_tears object in the scene brings the TearsWaiting line on a day that is
            // not Envy.
            scene.Add(new WgoData { id = "goddess_tears" });
            Host.SetDay(2, 5, 10f);                         // Lust
            Host.Press(KeyCode.U);
            Assert.Contains("\n" + L10n.T("TearsWaiting"), GameHost.LastThought);
        }
    }
}
