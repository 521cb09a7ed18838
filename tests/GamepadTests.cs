/*
 * Runs the plugin's gamepad bindings through the host's pad presses. A bound key shows the
 * thought, and the ExclusivePlain setting decides whether extra held keys block it. Chords parse
 * from the game's key names with a fallback. L3 bindings give way to a wheel published in the
 * AppDomain. An open week window keeps pad input from reaching the game.
 */
using System;
using System.Collections.Generic;
using GK2DayPlanner;
using GK2ThoughtfulWeek.Example;
using LazyBearTechnology;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class GamepadTests : PluginTest
    {
        [Fact]
        public void A_pad_binding_shows_the_thought_and_ExclusivePlain_keeps_it_quiet_under_a_modifier()
        {
            LoadQuiet();
            Setting<string>("Gamepad", "ThoughtKey").Value = "rightstick";   // names ignore case
            Host.PadPress(GameKey.RightStick);
            Assert.Single(Bubble.Said);
            // With ExclusivePlain on, holding RightTrigger along with the bound RightStick shows
            // nothing, so the count stays at one.
            Host.PadPress(GameKey.RightTrigger, GameKey.RightStick);
            Assert.Single(Bubble.Said);
            Setting<bool>("Gamepad", "ExclusivePlain").Value = false;
            // With ExclusivePlain off, the same two-key press shows the thought, which makes the
            // count two.
            Host.PadPress(GameKey.RightTrigger, GameKey.RightStick);
            Assert.Equal(2, Bubble.Said.Count);
            Setting<bool>("Gamepad", "ExclusivePlain").Value = true;
            Setting<string>("Gamepad", "ThoughtKey").Value = "RightBumper";   // a modifier bound alone
            Host.PadPress(GameKey.RightBumper);
            Assert.Equal(3, Bubble.Said.Count);
        }

        [Fact]
        public void Chords_parse_from_the_games_names_with_a_fallback()
        {
            LoadQuiet();
            // The last known name becomes the main key and the known names before it become
            // modifiers. "Nonsense" is dropped, and a log line names it.
            Pad.Chord c = Pad.ParseChord("LeftTrigger+Nonsense+LeftStick", "None");
            Assert.Same(GameKey.LeftStick, c.Main);
            Assert.Equal(new[] { GameKey.LeftTrigger }, c.Mods);
            Assert.Contains("unknown action 'Nonsense'", Log);
            // "LeftTrigger+Bogus" leaves no known main key, so the fallback RightStick is used.
            // "None" gives an empty chord even when a fallback is given.
            Assert.Same(GameKey.RightStick, Pad.ParseChord("LeftTrigger+Bogus", "RightStick").Main);
            Assert.True(Pad.ParseChord("None", "RightStick").IsNone);
        }

        [Fact]
        public void L3_bindings_stay_off_while_Keeper_Lanterns_wheel_owns_L3_unless_kept()
        {
            bool wheelOn = true;
            // The hub is a dictionary stored in AppDomain data under "gk2kit.hub.v1". Its wheelOn
            // delegate reads the local variable each time it is called.
            AppDomain.CurrentDomain.SetData("gk2kit.hub.v1", new Dictionary<string, object> { { "host", "gk2.Hub" }, { "wheelOn", (Func<bool>)(() => wheelOn) } });
            LoadQuiet();
            // While the wheel reports on, LeftTrigger+LeftStick leaves the week window shut and
            // logs the reason.
            Host.PadPress(GameKey.LeftTrigger, GameKey.LeftStick);
            Assert.False(WindowOpen);
            Assert.Contains("Keeper's Lantern's wheel is on L3", Log);

            // L3WithLantern keeps the L3 binding active despite the wheel, and the same press
            // opens the window.
            Setting<bool>("Gamepad", "L3WithLantern").Value = true;
            Host.PadPress(GameKey.LeftTrigger, GameKey.LeftStick);
            Assert.True(WindowOpen);
        }

        [Fact]
        public void LogInput_names_the_pressed_keys_and_an_open_window_takes_the_pad_from_the_game()
        {
            LoadQuiet();
            Setting<bool>("Gamepad", "LogInput").Value = true;
            Host.PadPress(GameKey.Interact);
            Assert.Contains("Gamepad down: Interact", Log);

            // F3 opens the week window, and while it is open LazyInput does not report Interact as
            // pressed. After Escape, the same pad press reaches the game again.
            Host.Press(UnityEngine.KeyCode.F3);
            LazyInput.PadDown.Add(GameKey.Interact);
            LazyInput.Instance.Update();
            Assert.False(LazyInput.GetKeyDown(GameKey.Interact));
            Host.Press(UnityEngine.KeyCode.Escape);
            LazyInput.PadDown.Add(GameKey.Interact);
            LazyInput.Instance.Update();
            Assert.True(LazyInput.GetKeyDown(GameKey.Interact));
        }
    }
}
