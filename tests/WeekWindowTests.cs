/*
 * Drives the week window. It opens from F3, a gamepad chord, the HUD plate, the wheel entry or the
 * settings app, and closes with Escape or the chord. While open it pauses the game unless
 * PauseGame is off and owns the pad. It follows Scale, rebuilds itself in a new language, and can
 * put an order on the Shopping List.
 */
using System;
using System.Collections.Generic;
using GK2DayPlanner;
using GK2ThoughtfulWeek.Example;
using LazyBearTechnology;
using UnityEngine;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class WeekWindowTests : PluginTest
    {
        [Fact]
        public void F3_opens_the_week_with_today_the_days_ahead_and_the_orders_and_Escape_closes_it()
        {
            LoadQuiet();
            Host.Press(KeyCode.F3);
            string text = WindowText;
            Assert.StartsWith("The week\n", text);
            Assert.Contains("Today\n(day_pride) Pride\nTown orders\n", text);
            Assert.Contains("Ahead\ntomorrow  (day_lust) Lust\nin 2 d.  (day_gluttony) Gluttony", text);
            Assert.Contains("in 4 d.  (day_wrath) Wrath: Sermon at the church", text);
            // Each order line shows the vendor, then the item with delivered over needed, the
            // amount counted in and a plus figure. A filled order reads ready — collect instead.
            Assert.Contains("Orders\nCarpenter\n(plank) Plank  5/10 · 2 counted in  +3", text);
            Assert.Contains("Carpenter\n(nails) Nails  5/5 · ready — collect  +2", text);
            Assert.Contains("Goods go on the pallets in the Town Warehouse", text);
            // Opening pauses the game and takes the pad, and Escape must give both back.
            Assert.True(MainGame.IsGamePaused);
            Assert.True(Pad.Owning);

            Host.Press(KeyCode.Escape);
            Assert.False(WindowOpen);
            Assert.False(MainGame.IsGamePaused);
            Assert.False(Pad.Owning);
        }

        [Fact]
        public void The_pad_chord_the_HUD_plate_the_wheel_and_the_settings_app_all_open_it()
        {
            LoadQuiet();
            Host.PadPress(GameKey.LeftTrigger, GameKey.LeftStick);
            Assert.True(WindowOpen);
            // While open the pad is the window's: the game does not see the chord.
            Host.PadPress(GameKey.LeftTrigger, GameKey.LeftStick);
            Assert.False(WindowOpen);

            // The HUD plate is looked up by object name and its button clicked.
            GameHost.Button("GK2ThoughtfulWeek_HudPlate", "GK2ThoughtfulWeek_HudPlate").onClick.Invoke();
            Assert.True(WindowOpen);
            Host.Press(KeyCode.Escape);

            var wheel = (List<Dictionary<string, object>>)AppDomain.CurrentDomain.GetData("gk2kit.wheel.v1");
            ((Action)wheel[0]["open"])();
            Assert.True(WindowOpen);
            Host.Press(KeyCode.Escape);

            var app = (Dictionary<string, object>)AppDomain.CurrentDomain.GetData("gk2.sydavik.settings.v1");
            ((Action)((Dictionary<string, object>)app[Plugin.Guid])["open"])();
            Assert.True(WindowOpen);
        }

        [Fact]
        public void A_pause_the_game_made_itself_stays_and_PauseGame_off_leaves_the_game_running()
        {
            LoadQuiet();
            // The game paused itself before the window opened, so closing leaves that pause in
            // place. The window only undoes a pause it made.
            MainGame.IsGamePaused = true;
            Host.Press(KeyCode.F3);
            Host.Press(KeyCode.Escape);
            Assert.True(MainGame.IsGamePaused);
            MainGame.IsGamePaused = false;

            Setting<bool>("3 Week window", "PauseGame").Value = false;
            Host.Press(KeyCode.F3);
            Assert.True(WindowOpen);
            Assert.False(MainGame.IsGamePaused);
        }

        [Fact]
        public void The_window_follows_Scale_and_a_language_change_rebuilds_it_open()
        {
            LoadQuiet();
            Host.Press(KeyCode.F3);
            Setting<float>("3 Week window", "Scale").Value = 1.2f;
            // A setting change shows on the next frame, which is why a frame runs before reading
            // the scale.
            Host.Frame();
            Assert.Equal(1.2f, GameHost.Find("GK2ThoughtfulWeek_Window").transform.localScale.x);

            Setting<string>("Language", "Language").Value = "ru";
            Host.Frame();
            Assert.True(WindowOpen);
            Assert.StartsWith("Неделя\n", WindowText);
            Assert.Contains("Сегодня", WindowText);
            // After the rebuild in Russian, the window still owns the pad.
            Assert.True(Pad.Owning);
        }

        [Fact]
        public void An_order_goes_onto_the_Shopping_List_from_the_window()
        {
            // The Shopping List is installed before loading, so the plugin finds it at start and
            // shows the button. The button's + becomes ✓ once the order is on the list.
            var list = Host.InstallShoppingList();
            LoadQuiet();
            Host.Press(KeyCode.F3);
            var button = GameHost.Button("GK2ThoughtfulWeek_Window", "ShoppingList");
            Assert.Contains("+", GameHost.TextsOf("ShoppingList"));
            button.onClick.Invoke();
            Assert.True(list.HasTownOrder("vendor_carpenter", "plank"));
            Assert.Contains("✓", GameHost.TextsOf("ShoppingList"));
        }

        [Fact]
        public void The_pad_scrolls_the_window_and_its_footer_shows_the_chord()
        {
            LoadQuiet();
            LazyInput.IsGamepadActive = true;
            Host.Press(KeyCode.F3);
            Host.Frame();
            // With the gamepad active, the footer ends with the close chord.
            Assert.EndsWith("[LeftTrigger][LeftStick] close", WindowText);
            var content = (RectTransform)GameHost.Find("Content").transform;
            LazyInput.PadHeld.Add(GameKey.DpadDown);
            Host.Frame();
            LazyInput.PadHeld.Clear();
            // Holding Dpad down for one frame scrolls the content, which moves it above zero.
            Assert.True(content.anchoredPosition.y > 0f);
        }
    }
}
