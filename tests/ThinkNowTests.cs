/*
 * Covers the thought key, U by default, which shows today's thought at once. It stays quiet while
 * a text field has focus, while the game's input is off, and while the settings app reports
 * capturing through a function in its shared record. A game-bound key is refused without a
 * modifier, and of two hotkeys on one main key, the one with more modifiers wins.
 */
using System;
using System.Collections.Generic;
using GK2ThoughtfulWeek.Example;
using LazyBearTechnology;
using UnityEngine;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class ThinkNowTests : PluginTest
    {
        [Fact]
        public void U_shows_todays_thought_at_once()
        {
            LoadQuiet();
            Host.Press(KeyCode.U);
            Assert.Equal("(day_pride) Pride\nTown orders\nAn order is ready to hand in", GameHost.LastThought);
        }

        [Fact]
        public void U_stands_down_while_typing_while_input_is_off_and_while_the_settings_app_captures()
        {
            LoadQuiet();
            var field = new GameObject("Search").AddComponent<TMPro.TMP_InputField>();
            field.isFocused = true;
            var events = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            UnityEngine.EventSystems.EventSystem.current = events;
            // Making the focused TMP field the EventSystem's selected object is what marks U as
            // typing.
            events.currentSelectedGameObject = field.gameObject;
            Host.Press(KeyCode.U);
            Assert.Empty(Bubble.Said);
            UnityEngine.EventSystems.EventSystem.current = null;

            LazyInput.InputActive = false;
            Host.Press(KeyCode.U);
            Assert.Empty(Bubble.Said);
            LazyInput.InputActive = true;

            var record = (Dictionary<string, object>)AppDomain.CurrentDomain.GetData("gk2.sydavik.settings.v1");
            bool capturing = true;
            record["capturing"] = (Func<bool>)(() => capturing);
            Host.Press(KeyCode.U);
            // F3 is pressed too to show that capturing also blocks the window toggle.
            Host.Press(KeyCode.F3);
            Assert.Empty(Bubble.Said);
            Assert.False(WindowOpen);
            // Once the capturing function throws, U works again, so the exception is caught and
            // read as not capturing.
            record["capturing"] = (Func<bool>)(() => throw new InvalidOperationException());
            Host.Press(KeyCode.U);
            Assert.Single(Bubble.Said);
        }

        [Fact]
        public void A_key_the_game_binds_is_refused_unless_a_modifier_sets_it_apart()
        {
            // Adding U to the game's bindings before load makes the plugin log the clash at start
            // and ignore a plain U.
            LazyInput.GameBindings.keyBindings.Add(new KeyBinding { keyCode = KeyCode.U });
            LoadQuiet();
            Host.Press(KeyCode.U);
            Assert.Empty(Bubble.Said);
            Assert.Contains("Hotkey U is also a game key here", Log);

            Setting<BepInEx.Configuration.KeyboardShortcut>("1 Morning", "ThoughtKey").Value =
                new BepInEx.Configuration.KeyboardShortcut(KeyCode.U, KeyCode.LeftControl);
            Host.Press(KeyCode.U);
            Assert.Empty(Bubble.Said);                      // Ctrl is not held
            Host.Press(KeyCode.U, KeyCode.LeftControl);
            Assert.Single(Bubble.Said);
        }

        [Fact]
        public void A_rival_with_more_modifiers_wins_the_same_main_key()
        {
            LoadQuiet();
            Setting<BepInEx.Configuration.KeyboardShortcut>("1 Morning", "ThoughtKey").Value =
                new BepInEx.Configuration.KeyboardShortcut(KeyCode.F3, KeyCode.LeftShift);
            // Shift+F3 matches both the thought key and the F3 window key. Only the thought fires,
            // and a plain F3 still opens the window.
            Host.Press(KeyCode.F3, KeyCode.LeftShift);
            Assert.Single(Bubble.Said);
            Assert.False(WindowOpen);
            Host.Press(KeyCode.F3);
            Assert.True(WindowOpen);
        }
    }
}
