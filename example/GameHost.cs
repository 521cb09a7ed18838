// The example host: does the part of the game, Unity and BepInEx's chainloader that the plugin
// needs, and no more. It fills a small game world, adds the plugin to a GameObject as the
// chainloader does, runs frames (Start once, then the game's input and Update each frame) and
// reads back what the player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GK2ThoughtfulWeek.Example
{
    /// <summary>
    /// Sets up one example session. Every world value it writes is static (Paths,
    /// MainGame.Instance, GameBalance.Me, the sprite singleton, the shopping-list Instance), so a
    /// second host replaces the first one's world instead of running beside it.
    /// </summary>
    public sealed class GameHost
    {
        /// <summary>
        /// The week in order. Index i is day i + 1, so Pride is 1 and Sloth is 6, and SetDay and
        /// NewDay wrap with modulo Days.Length.
        /// </summary>
        public static readonly string[] Days = { "day_pride", "day_lust", "day_gluttony", "day_envy", "day_wrath", "day_sloth" };

        /// <summary>
        /// Root of this session's files: BepInEx's config and plugin folders and the framework's
        /// localization root all sit under it, and Program deletes it at the end.
        /// </summary>
        public readonly string Dir;
        public readonly MainGame Game;
        public readonly GameSave Save;
        public readonly EnvironmentData Env;
        public readonly GameBalance Balance = new GameBalance();
        public readonly FightingGameController Fight = new FightingGameController();
        /// <summary>
        /// Set by Load and null until then; Frame checks it, so frames before Load only move the
        /// clock and read input.
        /// </summary>
        public GK2DayPlanner.Plugin Plugin { get; private set; }
        private GameObject _pluginObject;
        /// <summary>
        /// False until the first frame after Load, so that frame calls Start and every later frame
        /// calls Update, as Unity does.
        /// </summary>
        private bool _started;

        public GameHost(string dir = null)
        {
            // Without a dir, a new temp folder named with a GUID in "N" form (32 hex digits, no
            // dashes) keeps each run apart.
            Dir = dir ?? Path.Combine(Path.GetTempPath(), "gk2tw-" + Guid.NewGuid().ToString("N"));
            // Clear runs before anything else because it wipes the statics that the rest of the
            // constructor fills.
            Clear();
            Paths.ConfigPath = Path.Combine(Dir, "BepInEx", "config");
            Paths.PluginPath = Path.Combine(Dir, "BepInEx", "plugins");
            // Only the config folder is created; the plugin's settings file is written there.
            Directory.CreateDirectory(Paths.ConfigPath);

            // The game's constants, texts, sprites and balance data.
            LazyConsts.ConstDefs.AllDays = Days;
            // Each day's ConstDef gets its 1-based index. For example, day_envy at index 3 gets
            // IntValue 4, the same number SetDay uses for it.
            for (int i = 0; i < Days.Length; i++) ConstDef.All[Days[i]] = new ConstDef { IntValue = i + 1 };
            // Marks English as the loaded language, so text lookups use the table copied in below.
            LLBase.IsCurrentLangLoaded = true;
            LLBase.CurrentLang = "en";
            foreach (var t in Texts) LLBase.Texts[t.Key] = t.Value;
            // Each day id and two UI ids get a blank 32x32 sprite named after that id, so lookups
            // by id find a sprite and Program can print an icon's name.
            var sprites = LazySingletonSO<EasySpritesCollection>.Instance.sprites;
            foreach (string s in Days.Concat(new[] { "i_notebook", "craft_window-craft_plate" }))
                sprites[s] = Sprite.Create(new Texture2D(32, 32, TextureFormat.RGBA32, false) { name = s }, new Rect(0, 0, 32, 32), Vector2.zero, 100f);
            FillBalance();
            // Publishes the filled balance as the game's shared instance.
            GameBalance.Me = Balance;

            // A save slot on Pride, day 1 of the run, 08:00.
            Save = new GameSave();
            Env = Save.environmentData;
            // Pride (1), run day 1, 08:00 gives TimeOfDay 8 / 24 ≈ 0.333; it needs Env, so it
            // comes after Env is taken from the save.
            SetDay(1, 1, 8f);
            EnvironmentData.SetEngine(new EnvironmentEngine(24f));
            Game = new MainGame { gameState = MainGame.GameState.InGame, GameSave = Save, SaveSlotData = new SaveSlotData { slotName = "slot1" } };
            MainGame.Instance = Game;
            MainGame.PlayerData = new PlayerData();
            // The chalk board is already enabled in the player's values, the same value the Pride
            // logic in FillBalance sets.
            MainGame.PlayerData.res["chalk_board_enabled"] = 1f;
            MainGame.PlayerController = new PlayerController();
            // Church and warehouse count as visited; warehouse_cellar and resurrection are defined
            // in FillBalance but are not visited.
            Save.knowledgeSystem.visitedWorldZones.AddRange(new[] { "church", "warehouse" });
            // The Pride supply-order quest is finished, and in FillBalance that quest's finish
            // unlocks the Pride HUD sprite.
            Save.questSystemData.quests["58_port_supplies_order"] = QuestStatus.CompletedAndFinished;

            // One unlocked vendor with two orders, one of them finished, and a free slot.
            Save.knowledgeSystem.unlockedVendorsForOrders.Add("vendor_carpenter");
            LLBase.Texts["vendor_carpenter"] = "Carpenter";
            var vendor = new Vendor { id = "vendor_carpenter" };
            // order_planks is open with Count 2 of the 10 its def asks for.
            Save.vendorSystem.orders.Add((new VendorOrderData { id = "order_planks", Count = 2 }, vendor));
            // order_nails is FINISHED with all 5 of the 5 its def asks for.
            Save.vendorSystem.orders.Add((new VendorOrderData { id = "order_nails", State = VendorOrderState.FINISHED, Count = 5 }, vendor));
            // An empty order slot is a (null, null) entry in the same list.
            Save.vendorSystem.orders.Add((null, null));
            // The warehouse holds 3 planks in its town palette.
            Save.worldData.zones.Add(new WorldZoneData { id = "warehouse", townPalettes = { { "plank", 3 } } });
            Save.worldData.gameSceneDataList.Add(new GameSceneData());

            // The scene is built last, after Clear has destroyed the previous run's GameObjects.
            BuildScene();
        }

        // The game's UI: a building window's canvas (the overlay copies it) and the HUD with its likes counter.
        private void BuildScene()
        {
            var window = new GameObject("UIBuildingWindow", typeof(RectTransform));
            // A 960 by 540 screen-space overlay canvas on the building window object.
            window.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            ((RectTransform)window.transform).sizeDelta = new Vector2(960f, 540f);
            window.AddComponent<UIBuildingWindow>();

            // The chain HUD > LeftUpGroup > LikesPlate > Likes holds an image and a likes label
            // reading "123" at size 20.
            var hud = new GameObject("HUD", typeof(RectTransform));
            hud.AddComponent<Canvas>();
            var group = new GameObject("LeftUpGroup", typeof(RectTransform));
            group.transform.SetParent(hud.transform, false);
            var plate = new GameObject("LikesPlate", typeof(RectTransform));
            plate.transform.SetParent(group.transform, false);
            plate.AddComponent<Image>().sprite = Sprite.Create(new Texture2D(8, 8, TextureFormat.RGBA32, false), new Rect(0, 0, 8, 8), Vector2.zero, 100f);
            var likesGo = new GameObject("Likes", typeof(RectTransform));
            likesGo.transform.SetParent(plate.transform, false);
            var likes = likesGo.AddComponent<TextMeshProUGUI>();
            likes.text = "123";
            likes.fontSize = 20f;
            var tech = new GameObject("TechPoints", typeof(RectTransform));
            tech.transform.SetParent(hud.transform, false);
            // TechPoints stays inactive, so Find and TextsOf, which only see active objects, skip
            // it.
            tech.SetActive(false);
            // HUD.Set receives the group, the likes label and the hidden TechPoints rect.
            hud.AddComponent<HUD>().Set(group, likes, (RectTransform)tech.transform);
        }

        // Day n of the week (1 Pride .. 6 Sloth), the run's absolute day and the hour.
        public void SetDay(int dayOfWeek, int absDay, float hour)
        {
            Env.CurrentDayNumber = dayOfWeek;
            // NextDayNumber wraps after Sloth: dayOfWeek 6 gives 6 % 6 + 1 = 1, Pride.
            Env.NextDayNumber = dayOfWeek % Days.Length + 1;
            Env.Day = absDay;
            // TimeOfDay is a fraction of the day: hour 17.5 gives 17.5 / 24 ≈ 0.729.
            Env.TimeOfDay = hour / 24f;
        }

        /// <summary>
        /// Changes only the hour; the day numbers stay as they are.
        /// </summary>
        public void SetHour(float hour) { Env.TimeOfDay = hour / 24f; }

        // The game starts the next day at 06:00 and says so.
        public void NewDay()
        {
            // From Pride (1) the next day is 1 % 6 + 1 = 2, Lust. The run's day goes up by one and
            // the hour is 06:00, which is TimeOfDay 0.25.
            SetDay(Env.CurrentDayNumber % Days.Length + 1, Env.Day + 1, 6f);
            // The event is raised after the new values are set, so handlers read the new day.
            EnvironmentEngine.RaiseNewDay(Env.Day);
        }

        // The GK2 framework, installed, with its menu in this language (null: none set).
        public void InstallFramework(string language)
        {
            // Only sets the framework's localization root and language; nothing is written under
            // Root here.
            GK2.Framework.FrameworkLocalization.Root = Path.Combine(Dir, "framework");
            GK2.Framework.FrameworkLocalization.CurrentLanguage = language;
        }

        public GK2ShoppingList.Plugin InstallShoppingList()
        {
            // Sets the static Instance, which Clear resets to null, and returns the same object.
            return GK2ShoppingList.Plugin.Instance = new GK2ShoppingList.Plugin();
        }

        // The chainloader adds the plugin to a GameObject; Unity runs Awake, then Start on the first frame.
        public GK2DayPlanner.Plugin Load()
        {
            _pluginObject = new GameObject("BepInEx_Manager");
            // AddComponent is where Unity would run Awake. The single Frame that follows calls
            // Start, so the plugin is set up when Load returns.
            Plugin = _pluginObject.AddComponent<GK2DayPlanner.Plugin>();
            Frame();
            return Plugin;
        }

        /// <summary>
        /// After this, the Unity bool check on Plugin fails, so later frames skip the plugin.
        /// </summary>
        public void Unload() { UnityEngine.Object.Destroy(_pluginObject); }

        // One frame: the clock moves unless paused, the game reads its input, then the plugin's Update.
        public void Frame(float seconds = 0.1f)
        {
            Time.frameCount++;
            Time.unscaledTime += seconds;
            Time.realtimeSinceStartup += seconds;
            // Game time moves only while the game is not paused. Each real second adds 1 / 1440 of
            // a day, so one real second is one game minute.
            if (!MainGame.IsGamePaused) Env.TimeOfDay += seconds / (24f * 60f);
            // Input is read before the plugin runs, so the plugin sees this frame's presses.
            LazyInput.Instance.Update();
            // The null check covers frames before Load; the bool conversion covers a component
            // that has been destroyed.
            if (Plugin != null && Plugin)
            {
                // Reflection reaches Start and Update, which need not be public.
                Call(_started ? "Update" : "Start");
                _started = true;
            }
            // Down and PadDown hold only this frame's presses, so they are cleared once the plugin
            // has seen them; the held sets are left to the callers.
            Input.Down.Clear();
            LazyInput.PadDown.Clear();
        }

        public void Run(float seconds)
        {
            // Steps of 0.1 s until seconds is reached, so Run(4f) is about 40 frames; float
            // rounding can add one more.
            for (float t = 0; t < seconds; t += 0.1f) Frame();
        }

        public void Press(KeyCode key, params KeyCode[] held)
        {
            // The key is down for a single frame together with the held keys, which are released
            // afterwards.
            Input.Down.Add(key);
            foreach (KeyCode h in held) Input.Held.Add(h);
            Frame();
            foreach (KeyCode h in held) Input.Held.Remove(h);
        }

        // A pad press: the last key goes down while the others are held, then all are let go.
        public void PadPress(params GameKey[] keys)
        {
            // The gamepad stays active after the call; Program switches it off itself.
            LazyInput.IsGamepadActive = true;
            // All but the last key are held. With (LeftTrigger, LeftStick), LeftTrigger is held
            // and LeftStick goes down; with one key nothing is held, and with none, Last throws.
            LazyInput.PadHeld.AddRange(keys.Take(keys.Length - 1));
            LazyInput.PadDown.Add(keys.Last());
            Frame();
            LazyInput.PadHeld.Clear();
            // A second frame with nothing down or held lets the plugin see the release.
            Frame();    // and let go
        }

        private void Call(string method)
        {
            // The method is looked up by name on each call, public or not; a missing name gives
            // null, and Invoke then throws.
            MethodInfo m = typeof(GK2DayPlanner.Plugin).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            m.Invoke(Plugin, null);
        }

        // ---------- what the player sees ----------

        public static GameObject Find(string name)
        {
            // FindObjectsOfTypeAll also returns inactive objects, so only active ones are kept; if
            // names repeat, the first match wins.
            return Resources.FindObjectsOfTypeAll<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // The texts of an object and its children that are on screen, top to bottom.
        public static List<string> TextsOf(string name)
        {
            var list = new List<string>();
            GameObject root = Find(name);
            // An unknown or hidden name gives an empty list.
            if (root != null) Collect(root.transform, list);
            return list;
        }

        private static void Collect(Transform t, List<string> list)
        {
            // An inactive object hides its whole subtree, so the walk stops there; otherwise each
            // parent comes before its children, in child order.
            if (!t.gameObject.activeInHierarchy) return;
            var label = t.gameObject.GetComponent<TextMeshProUGUI>();
            // Labels with empty text are skipped.
            if (label != null && !string.IsNullOrEmpty(label.text)) list.Add(label.text);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), list);
        }

        public static List<string> WindowTexts() { return TextsOf("GK2ThoughtfulWeek_Window"); }
        /// <summary>
        /// Null when the plate is not on screen or holds no text.
        /// </summary>
        public static string HudPlateText() { return TextsOf("GK2ThoughtfulWeek_HudPlate").FirstOrDefault(); }

        public static Button Button(string parentName, string name)
        {
            GameObject root = Find(parentName);
            // Takes the first active button with that name anywhere under the parent, so
            // same-named buttons in several rows give the first one found.
            return root == null ? null : Resources.FindObjectsOfTypeAll<Button>()
                .FirstOrDefault(b => b.gameObject.name == name && b.gameObject.activeInHierarchy && IsUnder(b.transform, root.transform));
        }

        private static bool IsUnder(Transform t, Transform root)
        {
            // The start transform itself counts, so a button that is itself the parent is found;
            // the HUD plate's button and parent share a name.
            for (; t != null; t = t.parent) if (t == root) return true;
            return false;
        }

        /// <summary>
        /// Null when nothing has been said.
        /// </summary>
        public static string LastThought { get { return Bubble.Said.LastOrDefault(); } }

        // ---------- the game's data ----------

        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "tut_commerce_day", "Town orders are taken on (day_pride)." },
            { "tut_sermons_day", "Sermons are held on (day_wrath)." },
            { "tut_resurrection_day", "The device has power on (day_envy)." },
            { "35_port_pop_new_people_4", "The ship comes on (day_lust)." },
            { "tut_pr_machine_charge", "Load the machine on (day_gluttony)." },
            { "battle_planer_other_day", "Come back on (day_sloth) for the battle." },
            { "quest_closed_63_swamp_goddess_speak_d", "She weeps on (day_envy)." },
            { "tut_town_houses", "New people arrive on (day_lust)." },
            { "34_port_looters_keys_7", "The looters come on (day_lust)." },
            { "51_crossroad_fixed_delivery_6", "Tell Agatha on (day_wrath)." },
        };

        private void FillBalance()
        {
            // dayTime is a fraction of the day like TimeOfDay: 0.25 is 06:00 and 0.95 is 22:48.
            Logic("enable_chalk_board", "day_pride", 0.25f, "SetPPar(\"chalk_board_enabled\", 1)");
            Logic("sermon_ready", "day_wrath", 0.25f, "SetPPar(\"sermon_ready\", 1)");
            Logic("battle_ready", "day_sloth", 0.25f, "SetPPar(\"battle_ready\", 1)");
            // At the very end of Gluttony: the device has power the next day, Envy.
            Logic("restore_power_switch_energy", "day_gluttony", 0.95f, "SetPPar(\"resurrection_has_power\", 1)");
            // Each quest unlocks its HUD day sprite when it finishes and, when a map icon is
            // given, a map day icon when it starts; the Sloth battle quest has none.
            Quest("0_tut_resurrect_start", "day_envy", "day_envy_morgue");
            Quest("19_base_ceremony_sermon", "day_wrath", "day_wrath_church");
            Quest("15_guards_fightback_win", "day_sloth", null);
            Quest("76_astrologer_press_ceremony", "day_gluttony", "day_gluttony");
            Quest("35_port_pop_new_people", "day_lust", "day_lust");
            Quest("58_port_supplies_order", "day_pride", "day_pride");
            // These quests have no expressions; only their ids exist.
            foreach (string q in new[] { "34_port_looters_book", "51_crossroad_fixed_corpse_delivery", "63_swamp_goddess_speak" })
                Balance.questDefs.Add(new QuestDef { id = q });
            foreach (string w in new[] { "goddess_tears", "npc_goddess_statue", "panic_reduction_machine_1" })
                Balance.otherDefs.Add(new WGODef { id = w });
            foreach (string z in new[] { "church", "warehouse", "warehouse_cellar", "resurrection" })
                Balance.otherDefs.Add(new WorldZoneDef { id = z });
            Balance.otherDefs.Add(new VendorDef { id = "vendor_carpenter" });
            // order_planks needs 10 plank for a reward of 3; order_nails needs 5 nails for 2.
            Balance.otherDefs.Add(new VendorOrderDef { id = "order_planks", itemId = "plank", count = 10, happinessReward = new SmartExpression(3) });
            Balance.otherDefs.Add(new VendorOrderDef { id = "order_nails", itemId = "nails", count = 5, happinessReward = new SmartExpression(2) });
            Balance.otherDefs.Add(new ItemDef { id = "plank", header = "Plank", iconId = "i_plank" });
            Balance.otherDefs.Add(new ItemDef { id = "nails", header = "Nails", iconId = "i_nails" });
            // Winning fight_B3_0 leads to fight_B3_1, which has no next fight.
            Balance.otherDefs.Add(new FightDef { id = "fight_B3_0", onWinNextFightId = "fight_B3_1" });
            Balance.otherDefs.Add(new FightDef { id = "fight_B3_1" });
        }

        public void Logic(string id, string day, float time, string expression)
        {
            // Adds one logic def that runs its expression on that day at that fraction of the day.
            Balance.gameLogicsDefs.Add(new GameLogicDef { id = id, dayNumber = day, dayTime = time, execExpressions = { new LazyExpression(expression) } });
        }

        private void Quest(string id, string hudDay, string mapIcon)
        {
            var q = new QuestDef { id = id };
            // The day id is put into the expression text between quotes as it is.
            q.execExpressionsFinish.Add(new LazyExpression("UnlockHudDaySprite(\"" + hudDay + "\")"));
            if (mapIcon != null) q.execExpressionsStart.Add(new LazyExpression("UnlockMapDayIcon(\"" + mapIcon + "\")"));
            Balance.questDefs.Add(q);
        }

        // What an earlier run left in the process: the chainloader's list, the shared records,
        // the game's statics and the scene.
        private static void Clear()
        {
            // Every GameObject, active or not, is destroyed, so Find never sees an earlier host's
            // windows.
            foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>()) UnityEngine.Object.Destroy(go);
            Chainloader.PluginInfos.Clear();
            // Empties the records shared through AppDomain data; Program reads the wheel and
            // settings records back after Load.
            foreach (string key in new[] { "gk2kit.wheel.v1", "gk2.sydavik.settings.v1", "gk2kit.hub.v1" }) AppDomain.CurrentDomain.SetData(key, null);
            Input.Down.Clear(); Input.Held.Clear();
            LazyInput.PadDown.Clear(); LazyInput.PadHeld.Clear();
            LazyInput.IsGamepadActive = false; LazyInput.InputActive = true;
            LazyInput.GameBindings = new GameBindings();
            // Pause is reset here too, since Frame only moves the clock while it is false.
            MainGame.Instance = null; MainGame.PlayerData = null; MainGame.PlayerController = null; MainGame.IsGamePaused = false;
            Time.timeScale = 1f;
            LazyWindowsStackController.ActiveWindow = null; LazyWindowsStackController.HasAnyModalWindowOpened = false;
            Bubble.Said.Clear(); UIMouseTooltip.Custom.Clear();
            ConstDef.All.Clear(); LLBase.Texts.Clear();
            // A new sprite collection, so the constructor's sprites are added to an empty one.
            LazySingletonSO<EasySpritesCollection>.Instance = new EasySpritesCollection();
            GK2ShoppingList.Plugin.Instance = null;
            // Rewired is reset to not ready, with a new player helper.
            Rewired.ReInput.isReady = false; Rewired.ReInput.players = new Rewired.PlayerHelper();
        }
    }
}
