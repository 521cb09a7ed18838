/*
 * Runs a BepInEx plugin that reminds the player what each day of the game's week allows and opens
 * a week panel on request. Awake binds the settings, hooks the game's new-day event and adds a
 * Harmony postfix to LazyInput.Update that hands each input frame to Pad. After that, Update
 * drives everything through Tick. Outside a game, Tick closes the UI and forgets the morning
 * state. In a game, it builds an overlay sized to the game's own UI canvas, shows the morning
 * reminder once per save slot and day, and runs the evening reminder and the keyboard and gamepad
 * shortcuts. The new-day handler only sets _wantMorning; Tick decides when the reminder actually
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GK2DayPlanner
{
    /// <summary>
    /// The id and version here repeat the Guid and Version constants below. Every Harmony instance
    /// and the UnpatchAll call in OnDestroy use Guid, so keep the two in step.
    /// </summary>
    [BepInPlugin("gk2.thoughtfulweek", "GK2 Thoughtful Week", "0.5.2")]
    [BepInDependency("ru.garsatro.gk2.framework", BepInDependency.DependencyFlags.SoftDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Owner id for every Harmony patch this plugin makes, so OnDestroy can remove exactly
        /// these patches.
        /// </summary>
        public const string Guid = "gk2.thoughtfulweek";
        public const string Version = "0.5.2";
        /// <summary>
        /// Chord spec read by Pad.ParseChord. The one-time defaults step in Awake also writes it
        /// back when the binding says "None".
        /// </summary>
        public const string DefaultPadWindow = "LeftTrigger+LeftStick";

        /// <summary>
        /// Static so the static helpers, including the input postfix and LogThrottled, can log.
        /// Awake sets it before anything else runs.
        /// </summary>
        internal static ManualLogSource Log;
        /// <summary>
        /// Set in Awake. OnDestroy clears it only while it still points to this object.
        /// </summary>
        internal static Plugin Instance;

        internal ConfigEntry<KeyboardShortcut> ToggleWindowKey, ThoughtKey;
        internal ConfigEntry<bool> MorningPopup, MorningOnlyWhenSomething, MorningShowEvents, MorningShowOrders,
            MorningOpensPanel, MorningOnLoad, PauseGame;
        internal ConfigEntry<float> MorningHour, WindowScale;
        internal ConfigEntry<float> EveningHour;
        internal ConfigEntry<bool> EveningPopup, EveSermon, EveResurrection, EveOrders, EvePrMachine, EveBattle,
            EveTears, EveCorpses, EveRewards;
        internal ConfigEntry<string> PadWindowKey, PadThoughtKey, Language;
        internal ConfigEntry<string> BattleDoneOn, CorpsesDoneOn;
        internal ConfigEntry<bool> PadLogInput, PadExclusive, PadL3WithLantern, HudDayClock, HudWeekButton;
        internal readonly InputLock InputLock = new InputLock();
        private readonly HudPlate _hudPlate = new HudPlate();

        /// <summary>
        /// Null until EnsureUi finds a game UI canvas, so every caller checks for null or runs
        /// after EnsureUi has succeeded. It is rebuilt whenever the language key changes.
        /// </summary>
        private PlannerWindow _window;
        /// <summary>
        /// Game language and override joined as one key. It is null before the first in-game frame,
        /// so that frame records the key without rebuilding the window.
        /// </summary>
        private string _uiLang;
        /// <summary>
        /// Save slot and absolute day that the morning logic last handled. int.MinValue can never
        /// equal a real day, because Tick only handles day &gt;= 0.
        /// </summary>
        private string _shownForSlot;
        private int _shownForDay = int.MinValue;
        /// <summary>
        /// Unscaled time at which a loaded player first counted as ready. -1 means the load wait
        /// has not started.
        /// </summary>
        private float _loadSeenAt = -1f;
        /// <summary>
        /// Static and set from Application.quitting, so OnDestroy can skip most of its teardown
        /// while Unity shuts down.
        /// </summary>
        private static bool _quitting;
        /// <summary>
        /// _cfgBatch is true while per-set saving is off. _wantMorning is set by the new-day event
        /// and cleared when the reminder fires or the player leaves the game.
        /// </summary>
        private bool _cfgBatch, _wantMorning;
        /// <summary>
        /// Seconds of unscaled time between a ready player after a load and the morning reminder.
        /// </summary>
        private const float LoadDelay = 3f;

        /// <summary>
        /// Type names of game windows that hold back the reminders while one of them is the active
        /// window. Names must match exactly.
        /// </summary>
        private static readonly HashSet<string> BigWindows = new HashSet<string>
        {
            "CharacterWindow", "UIGamePauseWindow", "UIMainMenuWindow", "UIGameSettingsWindow",
            "UIGameBindingSettingsWindow", "UIMapWindow", "UISaveSlotsWindow", "UISaveSlotsWindowLimited",
            "UIDialogWindow", "UICreditsWindow", "UITutorialWindow"
        };

        private static void OnQuitting() { _quitting = true; }

        /// <summary>
        /// Turns off save-on-set, so the migration and the many Bind calls in Awake write the
        /// config file once, in EndCfgBatch.
        /// </summary>
        private void BeginCfgBatch()
        {
            _cfgBatch = true;
            Config.SaveOnConfigSet = false;
        }

        private void EndCfgBatch()
        {
            // Called from Awake and from every Update, so the flag turns every call after the
            // first into a no-op.
            if (!_cfgBatch) return;
            _cfgBatch = false;
            Config.SaveOnConfigSet = true;
            // A failed save is only logged, so Awake carries on with startup.
            try { Config.Save(); } catch (Exception e) { Log.LogWarning("Config save: " + e.Message); }
        }

        private void Awake()
        {
            Log = Logger;
            // Removing before adding keeps a single subscription even if Awake runs more than
            // once.
            Application.quitting -= OnQuitting;
            Application.quitting += OnQuitting;
            Instance = this;
            // The batch must start before CfgMigrate runs and before any entry is bound, or each
            // change would save the file on its own.
            BeginCfgBatch();
            // Works on the raw config file before any entry below is bound.
            CfgMigrate.Run(Config);

            MorningPopup = Config.Bind("1 Morning", "Enabled", true, ConfigManagerDescriptions.CreateDescription("A thought bubble over your head when a new day starts, saying what the day is good for.", "Morning reminder", 0, false, null, true));
            MorningShowEvents = Config.Bind("1 Morning", "ShowEvents", true, ConfigManagerDescriptions.CreateDescription("Off leaves just the name of the day.", "Say what the day allows", 1, false, null, true));
            MorningShowOrders = Config.Bind("1 Morning", "ShowOrders", true, ConfigManagerDescriptions.CreateDescription("Add a line when a finished town order waits at the order board for its reward.", "Mention the orders", 2, false, null, true));
            MorningOnlyWhenSomething = Config.Bind("1 Morning", "OnlyWhenSomethingToDo", false, ConfigManagerDescriptions.CreateDescription("Skip the reminder on a day that allows nothing and has no order ready to hand in.", "Only when there is something", 3, false, null, true));
            MorningOnLoad = Config.Bind("1 Morning", "OnLoad", true, ConfigManagerDescriptions.CreateDescription("Also show the reminder a few seconds after you load a save, so you know where you are in the week.", "After loading a save", 4, false, null, true));
            MorningOpensPanel = Config.Bind("1 Morning", "OpenPanel", false, ConfigManagerDescriptions.CreateDescription("Open the full week panel in the morning instead of the bubble.", "Open the panel instead", 5, false, null, true));
            // The hour becomes a fraction of the day in MorningDue. For example, 1.2 hours is
            // 01:12 and 1.2 / 24 = 0.05 of the day. MorningDue clamps the value to 0–12 again.
            MorningHour = Config.Bind("1 Morning", "Hour", 1.2f, ConfigManagerDescriptions.CreateDescription("Game hour after midnight when the thought appears, e.g. 1.2 = 01:12. Asleep then? It comes when you wake up.", "When in the morning (game hour)", 6, false, new AcceptableValueRange<float>(0, 12), true));
            ThoughtKey = Config.Bind("1 Morning", "ThoughtKey",
                new KeyboardShortcut(KeyCode.U), ConfigManagerDescriptions.CreateDescription("Shows today's thought bubble right now, whatever the time.", "Think about today", 7, false, null, true));

            EveningPopup = Config.Bind("2 Evening", "Enabled", true, ConfigManagerDescriptions.CreateDescription("Late in a day whose weekly thing you haven't done yet, a thought bubble reminds you while there is still time.", "Evening reminder", 0, false, null, true));
            EveSermon = Config.Bind("2 Evening", "Sermon", true, ConfigManagerDescriptions.CreateDescription("Late on Wrath, if you haven't held this week's sermon at the church yet.", "Remind: no sermon yet (Wrath)", 1, false, null, true));
            EveResurrection = Config.Bind("2 Evening", "Resurrection", true, ConfigManagerDescriptions.CreateDescription("Late on Envy, if you haven't used the resurrection device yet; it has power only that day.", "Remind: no one raised yet (Envy)", 2, false, null, true));
            EveOrders = Config.Bind("2 Evening", "Orders", true, ConfigManagerDescriptions.CreateDescription("Late on Pride, if order slots are still free; new town orders can be taken only on Pride.", "Remind: free order slots (Pride)", 3, false, null, true));
            EvePrMachine = Config.Bind("2 Evening", "PrMachine", true, ConfigManagerDescriptions.CreateDescription("Late on Gluttony, if the PR Machine isn't running; it can be loaded only that day.", "Remind: PR Machine not running (Gluttony)", 4, false, null, true));
            EveBattle = Config.Bind("2 Evening", "Battle", true, ConfigManagerDescriptions.CreateDescription("Late on Sloth, if the map offers a battle and you haven't fought it.", "Remind: no battle yet (Sloth)", 5, false, null, true));
            EveTears = Config.Bind("2 Evening", "Tears", true, ConfigManagerDescriptions.CreateDescription("Late on Lust, if the Goddess's blue crystals still lie by her statue; she weeps new ones on Envy only after they're picked up.", "Remind: blue crystals still lying (Lust)", 6, false, null, true));
            EveCorpses = Config.Bind("2 Evening", "Corpses", true, ConfigManagerDescriptions.CreateDescription("Late on Wrath, if you haven't told Agatha how many corpses you need; only possible on Wrath, and her answer stays until you change it.", "Remind: corpse count (Wrath)", 7, false, null, true));
            EveRewards = Config.Bind("2 Evening", "Rewards", true, ConfigManagerDescriptions.CreateDescription("Late on any day, if finished town orders wait at the order board for their reward. Quiet while Clerk Desk's clerk collects them.", "Remind: rewards at the order board", 8, false, null, true));
            // Allowed range runs from 07:00 to 23:15 (23.25 hours).
            EveningHour = Config.Bind("2 Evening", "Hour", 17f, ConfigManagerDescriptions.CreateDescription("Game hour of the evening reminder, e.g. 17 = 17:00; night falls at 18:00 and the day ends at midnight.", "When in the evening (game hour)", 9, false, new AcceptableValueRange<float>(7, 23.25f), true));

            ToggleWindowKey = Config.Bind("3 Week window", "ToggleWindow",
                new KeyboardShortcut(KeyCode.F3), ConfigManagerDescriptions.CreateDescription("Opens and closes the week panel.", "Open the week", 0, false, null, true));
            WindowScale = Config.Bind("3 Week window", "Scale", 0.85f, ConfigManagerDescriptions.CreateDescription("Size of the week window, text included. 1 is the size of the game's own windows.", "Window size", 1, false, new AcceptableValueRange<float>(0.5f, 1.5f), true));
            PauseGame = Config.Bind("3 Week window", "PauseGame", true, ConfigManagerDescriptions.CreateDescription("The game stands still while the week window is open, as it does for its own windows.", "Pause the game", 2, false, null, true));

            HudDayClock = Config.Bind("4 HUD", "DayAndClock", true, ConfigManagerDescriptions.CreateDescription("Today's day and the time on a small plate under the likes counter.", "Day and time on the HUD", 0, false, null, true));
            HudWeekButton = Config.Bind("4 HUD", "WeekButton", true, ConfigManagerDescriptions.CreateDescription("Clicking the day and time plate opens the week. The plate is only there while the day and time on the HUD are on.", "Click it to open the week", 1, false, null, true));

            PadWindowKey = Config.Bind("Gamepad", "WindowKey", DefaultPadWindow, ConfigManagerDescriptions.CreateDescription("Gamepad action that opens and closes the week, by the game's own name (LeftTrigger+LeftStick is L2+L3; None = unbound). All names: Settings.txt.", "Open the week", 0, false, null, true));
            PadThoughtKey = Config.Bind("Gamepad", "ThoughtKey", "None", ConfigManagerDescriptions.CreateDescription("Gamepad action that shows today's thought bubble (None = unbound). All names: Settings.txt.", "Think about today", 1, false, null, true));
            PadL3WithLantern = Config.Bind("Gamepad", "L3WithLantern", false, ConfigManagerDescriptions.CreateDescription("With Keeper's Lantern (Melletor's mods) its wheel is on L3 and reacts to any L3 press, so our bindings that use L3 stay off. On keeps them anyway.", "Keep L3 with Keeper's Lantern", 2, false, null, true));
            PadExclusive = Config.Bind("Gamepad", "ExclusivePlain", true, ConfigManagerDescriptions.CreateDescription("When on, a binding without a chord stays quiet while L2, R2 or R1 is held, so another mod can use that same button as a chord.", "Leave chords alone", 10, true, null, true));
            PadLogInput = Config.Bind("Gamepad", "LogInput", false, ConfigManagerDescriptions.CreateDescription("Gamepad: write every pressed key to the log, to help pick a binding.", "Log pad input", 11, true, null, true));
            // Set once, so 0.4.0's off-by-default bindings don't switch off later.
            ConfigEntry<bool> padDefaultsApplied = Config.Bind("Internal", "PadDefaultsApplied", false, ConfigManagerDescriptions.CreateDescription("Set once the gamepad defaults of 0.4.0 have been applied.", "Pad defaults applied", 0, true, null, false));
            BattleDoneOn = Config.Bind("Internal", "BattleDoneOn", "", ConfigManagerDescriptions.CreateDescription("The save and day of the last Sloth battle, so a reload of that day doesn't remind again.", "Battle done on", 0, true, null, false));
            CorpsesDoneOn = Config.Bind("Internal", "CorpsesDoneOn", "", ConfigManagerDescriptions.CreateDescription("The save and day you last answered Agatha's corpse count, so a reload of that day doesn't remind again.", "Corpse count set on", 0, true, null, false));
            // Runs once per config file. A window binding of "None", in any case and with any
            // surrounding spaces, goes back to the default, and ExclusivePlain is switched on.
            // Setting the flag last means later choices by the player are kept.
            if (!padDefaultsApplied.Value)
            {
                if (string.Equals((PadWindowKey.Value ?? "").Trim(), "None", StringComparison.OrdinalIgnoreCase))
                    PadWindowKey.Value = DefaultPadWindow;
                if (!PadExclusive.Value) PadExclusive.Value = true;
                padDefaultsApplied.Value = true;
            }

            // Uses a Harmony instance owned by Guid, so UnpatchAll in OnDestroy removes these
            // patches too.
            Evening.Patch(new Harmony(Guid));

            // A failure here is only logged. Without this hook OnNewDay never runs, so
            // _wantMorning stays false and Tick only takes the after-load or mark-as-seen
            // branches.
            try { EnvironmentEngine.OnNewDayStartedWithDayNumber += OnNewDay; }
            catch (Exception e) { Log.LogWarning("New-day event not hooked, falling back to polling: " + e.Message); }

            try
            {
                // AccessTools.Method returns null when the method is missing. The postfix is found
                // by its name string, so renaming InputUpdated breaks the patch.
                MethodInfo upd = AccessTools.Method(typeof(LazyInput), "Update");
                if (upd != null)
                    new Harmony(Guid).Patch(upd, postfix: new HarmonyMethod(typeof(Plugin), "InputUpdated"));
                else Log.LogWarning("LazyInput.Update not found: the gamepad cannot be taken from the game");
            }
            catch (Exception e) { Log.LogWarning("Input patch: " + e.Message); }

            // The mod's own language: empty follows the game.
            Language = Config.Bind("Language", "Language", "", ConfigManagerDescriptions.CreateDescription("Language of this mod's texts: a code such as en, ru, pt-br, zh_cn, or your own with a file in the mod's Localization folder. Empty follows the game.", "Language", 0, false, null, true));
            // Applied now and on every change. Tick sees the new value through its language key
            // and rebuilds the window.
            ExtLoc.Override = Language.Value;
            Language.SettingChanged += delegate { ExtLoc.Override = Language.Value; };

            // Diag binds its entries before EndCfgBatch, so they are saved in the same single
            // write.
            Diag.Bind(Config);
            Diag.Own(new[] { SaLink.Key }, "Thoughtful Week", "week");
            Framework.TryRegister(this);
            SaLink.Join(this, OpenWeek);
            // Closes the batch opened at the start of Awake, turns save-on-set back on and writes
            // the file.
            EndCfgBatch();
            Wheel.Add(() => L10n.T("WheelOpen"), OpenWeek);
            Log.LogInfo("GK2 Thoughtful Week " + Version + " loaded");
        }

        /// <summary>
        /// Harmony fills __instance by parameter name. This postfix runs after every
        /// LazyInput.Update call.
        /// </summary>
        private static void InputUpdated(LazyInput __instance)
        {
            Pad.Intercept(__instance);
        }

        /// <summary>
        /// Does nothing until EnsureUi has built the window.
        /// </summary>
        internal void ToggleWeek()
        {
            if (_window != null) _window.Toggle();
        }

        /// <summary>
        /// Used as a callback by SaLink and the wheel. It only ever opens the week, and only in a
        /// game, so repeated calls never close it.
        /// </summary>
        private void OpenWeek()
        {
            if (_window != null && GameApi.InGame() && !_window.IsOpen) _window.Open();
        }

        /// <summary>
        /// Unhooking the event and releasing the input lock happen even on quit. Removing patches,
        /// the wheel entry, the overlay and the HUD plate is skipped once Unity is quitting.
        /// </summary>
        private void OnDestroy()
        {
            try { EnvironmentEngine.OnNewDayStartedWithDayNumber -= OnNewDay; } catch { }
            InputLock.Release();
            if (_quitting) return; // Unity is closing down
            Wheel.Remove();
            try { new Harmony(Guid).UnpatchAll(Guid); } catch (Exception e) { Log.LogWarning("Unpatch: " + e.Message); }
            try { if (_overlay != null) UnityEngine.Object.Destroy(_overlay); } catch { }
            _hudPlate.Destroy();
            // Guarded so that a newer plugin object already stored in Instance is not wiped.
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// Evening.Reset runs on every new day, even with the morning reminder off. The flag only
        /// asks Tick to show the reminder once MorningDue allows it.
        /// </summary>
        private void OnNewDay(int dayNumber)
        {
            try
            {
                Evening.Reset();
                if (!MorningPopup.Value) return;
                _wantMorning = true;
            }
            catch (Exception e)
            {
                // Caught so that an exception never reaches the game's event invoker.
                Log.LogWarning("New day: " + e.Message);
            }
        }

        /// <summary>
        /// With diagnostics on, evaluates the window chord once at start so the L3 decision is
        /// logged early. _window is still null here, so the open-window check does not stop it.
        /// </summary>
        private void Start()
        {
            Diag.Start();
            if (Diag.On)
                try { LanternTakesL3(PadWindow); }
                catch { }
        }

        private void Update()
        {
            // Closes the config batch if Awake left it open. Otherwise it costs only a flag check.
            EndCfgBatch();
            Diag.Tick();
            // Exceptions from a frame go through LogThrottled, so a fault that repeats every frame
            // is logged at most every 10 seconds.
            try { Tick(); } catch (Exception e) { LogThrottled("Update: " + e); }
        }

        private void Tick()
        {
            // Outside a game everything resets. The next load counts as a fresh slot and day, and
            // the next scene gets a newly picked sample canvas.
            if (!GameApi.InGame())
            {
                if (_window != null && _window.IsOpen) _window.Close();
                if (_overlay != null && _overlay.activeSelf) _overlay.SetActive(false);
                _sampleCanvas = null; // pick a fresh game UI canvas in the next scene
                _wantMorning = false; _shownForSlot = null; _shownForDay = int.MinValue; _loadSeenAt = -1;
                Evening.Reset();
                return;
            }

            // The overlay persists across scenes, so it is hidden outside a game and shown again
            // here.
            if (_overlay != null && !_overlay.activeSelf) _overlay.SetActive(true);
            WeekCheck.TryRun();
            // False while no game UI canvas has been found. Everything below needs _window.
            if (!EnsureUi()) return;

            // For example, a game language of en with an override of ru gives "en|ru". Changing
            // either part rebuilds the window, which keeps its open state.
            string lang = GameApi.Lang() + "|" + ExtLoc.Override;
            if (_uiLang != null && lang != _uiLang)
            {
                bool wasOpen = _window.IsOpen;
                _window.Destroy();
                _window = new PlannerWindow(_windowLayer);
                if (wasOpen) _window.Open();
            }
            _uiLang = lang;

            // A negative day means the day is unknown, so the morning logic waits but the evening
            // tick still runs.
            int day = Orders.AbsDay();
            string slot = GameApi.SlotKey();
            if (day >= 0)
            {
                // The morning logic acts once per slot-and-day pair. Loading a different save on
                // the same day also counts as new.
                if (slot != _shownForSlot || day != _shownForDay)
                {
                    // New-day path: waits until the clock passes the morning hour and the player
                    // is free.
                    if (_wantMorning)
                    {
                        if (MorningDue()) ShowMorning(day, slot);
                    }
                    else if (MorningPopup.Value && MorningOnLoad.Value)
                    {
                        // After a load, the timer only starts once the player is ready. For
                        // example, if the player is ready at t=10, the reminder shows at t>=13
                        // unless a big window is open or the story has control.
                        if (PlayerNotReady()) _loadSeenAt = -1; // the world comes back a moment later
                        else if (_loadSeenAt < 0) _loadSeenAt = Time.unscaledTime;
                        // Give the loaded save a moment to settle first.
                        if (_loadSeenAt >= 0 && Time.unscaledTime - _loadSeenAt >= LoadDelay && !BigGameWindowOpen() && !StoryBusy())
                            ShowMorning(day, slot);
                    }
                    else
                    {
                        // With the reminders off, the pair is just marked as seen, so switching
                        // them on later does not fire for a day that has already begun.
                        _shownForDay = day;
                        _shownForSlot = slot;
                    }
                }
            }

            // The evening reminder.
            Evening.Tick(day, slot, !_window.IsOpen && !BigGameWindowOpen() && !StoryBusy() && !PlayerNotReady());

            // The shortcuts work while the week is open or the keys are free. Once the window is
            // open, the toggle key can always close it.
            bool keys = _window.IsOpen || KeysFree();
            if (keys && Hotkey.Down(ToggleWindowKey, ThoughtKey)) _window.Toggle();
            if (keys && Hotkey.Down(ThoughtKey, ToggleWindowKey) && !GameKeys.Blocks(ThoughtKey.Value)) ThinkNow();
            // Escape is read straight from Unity input and only closes the window.
            if (_window.IsOpen && Input.GetKeyDown(KeyCode.Escape)) _window.Close();

            Clock.Sample();
            _hudPlate.Tick();
            TickGamepad();
            _window.Tick();
            _window.TickGamepad();
        }

        /// <summary>
        /// Returns false while a big window is open, the story has control or the player is not
        /// ready. A reminder due during sleep therefore waits until the player wakes.
        /// </summary>
        private bool MorningDue()
        {
            if (BigGameWindowOpen() || StoryBusy() || PlayerNotReady()) return false;
            try
            {
                MainGame mg = MainGame.Instance;
                GameSave save = mg != null ? mg.GameSave : null;
                EnvironmentData env = save != null ? save.environmentData : null;
                if (env == null) return false;
                // Mathf.Repeat keeps only the fraction of TimeOfDay. For example, with the hour at
                // 1.2 the threshold is 0.05, so a TimeOfDay of 3.04 (fraction 0.04) is not yet due
                // and 3.06 is.
                return Mathf.Repeat(env.TimeOfDay, 1f) >= Mathf.Clamp(MorningHour.Value, 0f, 12f) / 24f;
            }
            catch
            {
                // A missing game object or any exception counts as not due, and the next frame
                // tries again.
                return false;
            }
        }

        private void ShowMorning(int day, string slot)
        {
            // The pair is marked as handled before any early return, so a suppressed or failed
            // reminder is not retried the same day.
            _shownForDay = day;
            _shownForSlot = slot;
            _wantMorning = false;
            _loadSeenAt = -1;
            if (MorningOnlyWhenSomething.Value && !SomethingToDo())
            {
                Diag.Log("morning reminder day " + day + " suppressed: nothing to do today and \"only when something\" is on");
                return;
            }
            // The panel option replaces the bubble; it never shows both.
            if (MorningOpensPanel.Value)
            {
                Diag.Log("morning reminder day " + day + " fired: opens the week window" + (_window.IsOpen ? " (already open)" : ""));
                if (!_window.IsOpen) _window.Open();
            }
            else
            {
                // Thought.Say reports whether a bubble was shown, and the diagnostics line records
                // the outcome.
                bool said = Thought.Say(Week.BubbleText(MorningShowEvents.Value, MorningShowOrders.Value));
                Diag.Log("morning reminder day " + day + (said ? " fired: thought bubble" : " suppressed: the thought bubble was not shown") + " (events " + MorningShowEvents.Value + ", orders " + MorningShowOrders.Value + ")");
            }
        }

        // Shortcuts stand down while typing in an input field, while the game's
        // input is off, or while the hub/wheel is up.
        private static bool KeysFree()
        {
            if (TypingText()) return false;
            // An exception from the game's input check is ignored, and input then counts as
            // active.
            try { if (!LazyInput.IsInputActive()) return false; } catch { }
            try
            {
                LazyWidgetBase w = LazyWindowsStackController.ActiveWindow;
                string n = w != null ? w.GetType().Name : null;
                // Matched by type name, in the same way as BigWindows.
                if (n == "GK2HubWindow" || n == "GK2WheelWindow") return false;
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Checks the selected UI object for both a TextMeshPro and a legacy InputField with focus.
        /// Any exception counts as not typing.
        /// </summary>
        private static bool TypingText()
        {
            try
            {
                UnityEngine.EventSystems.EventSystem es = UnityEngine.EventSystems.EventSystem.current;
                GameObject go = es != null ? es.currentSelectedGameObject : null;
                if (go == null) return false;
                TMPro.TMP_InputField ti = go.GetComponent<TMPro.TMP_InputField>();
                if (ti != null && ti.isFocused) return true;
                InputField legacy = go.GetComponent<InputField>();
                return legacy != null && legacy.isFocused;
            }
            catch { return false; }
        }

        /// <summary>
        /// Always includes events and orders, whatever the morning settings say. Unlike the morning
        /// reminder, a big game window does not block it.
        /// </summary>
        private void ThinkNow()
        {
            if (StoryBusy() || PlayerNotReady()) return;
            if (!Thought.Say(Week.BubbleText(true, true))) Log.LogInfo("Nothing to think about yet (not in a game?)");
        }

        // Today is worth a morning word: the weekly activity, an extra task
        // that still waits, or an order worth mentioning.
        private static bool SomethingToDo()
        {
            try
            {
                DayPlan plan = Week.TodayPlan();
                // A known plan with an activity is enough on its own.
                if (plan != null && plan.Known && !string.IsNullOrEmpty(plan.Activity)) return true;
                if (Week.TearsLine(plan) != null) return true;
                // The tears extra was already judged by TearsLine above, so only the other extras
                // count here.
                if (plan != null && plan.Extras.Any(x => x.Key != Week.TearsKey)) return true;
                if (Week.OrdersWorthAWord()) return true;
            }
            catch { }
            // Any exception counts as nothing to do, so with "only when something" on, the
            // reminder stays quiet.
            return false;
        }

        // The game has taken control of the player, e.g. for a cutscene.
        private static bool StoryBusy()
        {
            try
            {
                PlayerController pc = MainGame.PlayerController;
                if (pc == null) return false;
                // Reads the controller's private flag set by field name. Either flag being off
                // means the game holds control.
                var flags = Traverse.Create(pc).Field("playerTakenControlMultiFlag").GetValue<MultiFlagAND<TakenControlType>>();
                if (flags == null) return false;
                bool moveOff = !flags.GetFlag(TakenControlType.PlayerControllable);
                bool menuOff = !flags.GetFlag(TakenControlType.MenuControllable);
                return moveOff || menuOff;
            }
            catch (Exception e) { LogThrottled("StoryBusy: " + e.Message); return false; }
        }

        /// <summary>
        /// Unlike StoryBusy, a missing controller counts as not ready. A disabled-state flag set
        /// whose result is false also counts, and so does a cleared Movable flag.
        /// </summary>
        private static bool PlayerNotReady()
        {
            try
            {
                PlayerController pc = MainGame.PlayerController;
                if (pc == null) return true;
                var disabled = Traverse.Create(pc).Field("playerDisabledStateMultiFlag").GetValue<MultiFlagAND<DisabledStateType>>();
                if (disabled != null && !disabled.ResultFlag) return true;
                var taken = Traverse.Create(pc).Field("playerTakenControlMultiFlag").GetValue<MultiFlagAND<TakenControlType>>();
                return taken != null && !taken.GetFlag(TakenControlType.Movable);
            }
            catch (Exception e) { LogThrottled("PlayerNotReady: " + e.Message); return false; }
        }

        private static bool BigGameWindowOpen()
        {
            try
            {
                LazyWidgetBase w = LazyWindowsStackController.ActiveWindow;
                // Only the top window of the stack is checked, by exact type name.
                return w != null && BigWindows.Contains(w.GetType().Name);
            }
            catch
            {
                // An exception counts as no big window open.
                return false;
            }
        }

        /// <summary>
        /// Each chord is cached together with the config string it was parsed from.
        /// </summary>
        private Pad.Chord _padThoughtChord;
        private string _padThoughtName;
        private Pad.Chord _padWindowChord;
        private string _padWindowName;

        private Pad.Chord PadThought
        {
            // Parses again only when the config string changes, so a new binding applies on the
            // next frame without a restart. Unknown text parses with "None" as the fallback.
            get { if (_padThoughtName != PadThoughtKey.Value) { _padThoughtName = PadThoughtKey.Value; _padThoughtChord = Pad.ParseChord(_padThoughtName, "None"); } return _padThoughtChord; }
        }
        internal Pad.Chord PadWindow
        {
            get { if (_padWindowName != PadWindowKey.Value) { _padWindowName = PadWindowKey.Value; _padWindowChord = Pad.ParseChord(_padWindowName, "None"); } return _padWindowChord; }
        }

        // The diag line behind a Keeper's Lantern L3 decision; once per change.
        private readonly Dictionary<string, int> _l3Seen = new Dictionary<string, int>();
        /// <summary>
        /// Packs the decision into bits: 1 always, 2 when the wheel is on, 4 when forced. For
        /// example, wheel on and not forced gives 3. A line is logged only when the value stored
        /// for that spec changes.
        /// </summary>
        private void DiagL3(string spec, bool wheelOn, bool forced)
        {
            int st = 1 | (wheelOn ? 2 : 0) | (forced ? 4 : 0);
            int old;
            if (_l3Seen.TryGetValue(spec, out old) && old == st) return;
            _l3Seen[spec] = st;
            Diag.Log("L3 binding " + spec + " is " + (wheelOn && !forced ? "OFF: Keeper's Lantern's wheel is on L3 and Gamepad.L3WithLantern is off" : wheelOn ? "ON: forced by Gamepad.L3WithLantern (the Lantern wheel is on L3)" : "ON: no Keeper's Lantern wheel on L3"));
        }

        /// <summary>
        /// True means the binding must stay off. While the week is open it is always false, so an
        /// L3 chord can still close the window.
        /// </summary>
        private bool LanternTakesL3(Pad.Chord c)
        {
            if (_window != null && _window.IsOpen) return false;
            if (!Pad.UsesL3(c)) return false;
            bool wheel = OtherMods.LanternWheelOnL3;
            bool force = PadL3WithLantern.Value;
            if (Diag.On) DiagL3(c.Spec, wheel, force);
            // The force setting or no wheel on L3 leaves the binding on.
            if (force || !wheel) return false;
            // The info line is written once per plugin object. The diagnostics line above covers
            // each change.
            if (!_lanternLogged)
            {
                _lanternLogged = true;
                Log.LogInfo("Keeper's Lantern's wheel is on L3: our L3 gamepad bindings stay off (Gamepad.L3WithLantern keeps them). Open the week with F3, the HUD plate, or another binding.");
            }
            return true;
        }
        /// <summary>
        /// Set the first time an L3 binding stands down, so the info line is not repeated every
        /// frame.
        /// </summary>
        private bool _lanternLogged;

        private void TickGamepad()
        {
            if (PadLogInput.Value) Pad.LogPressed();
            // Copied every frame, so changing the setting applies immediately.
            Pad.ExclusivePlain = PadExclusive.Value;
            if (!Pad.Active) return;

            // Each chord is checked against the Lantern rule first and consumed before its action
            // runs.
            if (!LanternTakesL3(PadWindow) && Pad.ChordDown(PadWindow)) { Pad.ConsumeChord(PadWindow); _window.Toggle(); }
            if (!LanternTakesL3(PadThought) && Pad.ChordDown(PadThought)) { Pad.ConsumeChord(PadThought); ThinkNow(); }
        }

        // ---------- UI overlay ----------

        private GameObject _overlay;
        /// <summary>
        /// Canvas of the persistent overlay. Its scale factor is set by FitOverlay.
        /// </summary>
        private Canvas _overlayCanvas;
        /// <summary>
        /// Parent of the planner window, placed and sized by FitOverlay to cover the game canvas
        /// area in canvas units.
        /// </summary>
        private RectTransform _windowLayer;
        /// <summary>
        /// Canvas of a game UIBuildingWindow, used as the size reference. Tick clears it outside a
        /// game so each scene picks its own.
        /// </summary>
        private Canvas _sampleCanvas;

        private bool EnsureUi()
        {
            // Fast path: everything exists, so only the fit is refreshed each frame.
            if (_overlay != null && _window != null && _sampleCanvas != null)
            {
                FitOverlay();
                return true;
            }
            if (_sampleCanvas == null)
            {
                // FindObjectsOfTypeAll also returns inactive objects and assets. The valid-scene
                // check keeps only instances loaded in a scene.
                UIBuildingWindow w = UnityEngine.Resources.FindObjectsOfTypeAll<UIBuildingWindow>().FirstOrDefault(x => x != null && x.gameObject.scene.IsValid());
                _sampleCanvas = w != null ? w.GetComponent<Canvas>() : null;
                // No game canvas yet, so the caller skips this frame and tries again on the next
                // one.
                if (_sampleCanvas == null) return false;
            }

            if (_overlay == null)
            {
                // A window left from an earlier overlay is destroyed and UiKit is reset before
                // building, so nothing refers to the old layer.
                if (_window != null) _window.Destroy();
                _window = null;
                UiKit.Reset();

                _overlay = new GameObject("GK2ThoughtfulWeek_Overlay", typeof(RectTransform));
                // Survives scene loads. Tick hides it outside a game instead of destroying it.
                UnityEngine.Object.DontDestroyOnLoad(_overlay);
                _overlayCanvas = _overlay.AddComponent<Canvas>();
                _overlayCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                // High sorting order, so it draws above overlay canvases with lower orders.
                _overlayCanvas.sortingOrder = 30010;
                _overlayCanvas.pixelPerfect = false;
                _overlayCanvas.referencePixelsPerUnit = _sampleCanvas.referencePixelsPerUnit;
                _overlay.AddComponent<GraphicRaycaster>();

                _windowLayer = UiKit.Rect("WindowLayer", _overlay.transform);
                // Anchors and pivot sit at the bottom-left, so anchoredPosition is an offset from
                // the screen's bottom-left corner in canvas units.
                _windowLayer.anchorMin = Vector2.zero; _windowLayer.anchorMax = Vector2.zero; _windowLayer.pivot = Vector2.zero;
                FitOverlay();
                _window = new PlannerWindow(_windowLayer);

                Log.LogInfo("UI overlay built. Game UI canvas: " + _sampleCanvas.renderMode + ", refPPU " + _sampleCanvas.referencePixelsPerUnit);
            }

            // True only once the window exists.
            return _window != null;
        }

        /// <summary>
        /// Reused buffer, so FitOverlay allocates nothing per frame.
        /// </summary>
        private readonly Vector3[] _corners = new Vector3[4];
        /// <summary>
        /// -1 makes sure the first fit always writes the scale factor.
        /// </summary>
        private float _lastScale = -1f;

        /// <summary>
        /// Maps the game canvas's logical rect onto the screen. The overlay's scale factor matches
        /// the game's, and the window layer covers the same area.
        /// </summary>
        private void FitOverlay()
        {
            if (_sampleCanvas == null || _overlayCanvas == null) return;
            RectTransform sampleRt = (RectTransform)_sampleCanvas.transform;

            Vector2 screenMin, screenMax;
            float logW = sampleRt.rect.width;
            float logH = sampleRt.rect.height;
            // A missing or degenerate rect falls back to 960 by 540 logical units.
            if (logW <= 1f || logH <= 1f) { logW = 960f; logH = 540f; }

            Camera cam = _sampleCanvas.worldCamera != null ? _sampleCanvas.worldCamera : Camera.main;
            if (_sampleCanvas.renderMode == RenderMode.ScreenSpaceOverlay || cam == null)
            {
                screenMin = Vector2.zero;
                screenMax = new Vector2(Screen.width, Screen.height);
            }
            else
            {
                // Corner 0 is bottom-left and corner 2 is top-right. Both are projected to screen
                // pixels.
                sampleRt.GetWorldCorners(_corners);
                Vector2 a = cam.WorldToScreenPoint(_corners[0]);
                Vector2 b = cam.WorldToScreenPoint(_corners[2]);
                screenMin = Vector2.Min(a, b);
                screenMax = Vector2.Max(a, b);
            }

            Vector2 size = screenMax - screenMin;
            // An implausible size (below 1 pixel or over 1.5 screens) is replaced by a centred
            // fit. For example, on a 2560x1080 screen with 960x540 units, fit = min(2.67, 2) = 2,
            // the size is 1920x1080 and screenMin is (320, 0).
            if (size.x <= 1f || size.y <= 1f || size.x > Screen.width * 1.5f || size.y > Screen.height * 1.5f)
            {
                float fit = Mathf.Min(Screen.width / logW, Screen.height / logH);
                size = new Vector2(logW * fit, logH * fit);
                screenMin = (new Vector2(Screen.width, Screen.height) - size) * 0.5f;
            }

            // In that example the scale is 1080 / 540 = 2, so the layer sits at 320 / 2 = 160
            // canvas units and measures 960x540.
            float scale = size.y / logH;
            // The scale factor is only written when it changes by more than 0.001.
            if (Mathf.Abs(scale - _lastScale) > 0.001f)
            {
                _lastScale = scale;
                _overlayCanvas.scaleFactor = scale;
            }
            if (_windowLayer != null)
            {
                _windowLayer.anchoredPosition = screenMin / scale;
                _windowLayer.sizeDelta = new Vector2(logW, logH);
            }
        }

        /// <summary>
        /// Messages are keyed by their first 80 characters. The same key is dropped for 10 unscaled
        /// seconds, so messages that differ only after character 80 share one slot.
        /// </summary>
        internal static void LogThrottled(string msg)
        {
            string key = msg.Length > 80 ? msg.Substring(0, 80) : msg;
            float last;
            if (_logTimes.TryGetValue(key, out last) && Time.unscaledTime - last < 10f) return;
            _logTimes[key] = Time.unscaledTime;
            Log.LogWarning(msg);
        }
        private static readonly Dictionary<string, float> _logTimes = new Dictionary<string, float>();
    }
}
