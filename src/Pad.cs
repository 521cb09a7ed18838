using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using HarmonyLib;
using LazyBearTechnology;

namespace GK2DayPlanner
{
    // Controller support, read through the game's own action system.
    //
    // While Owning is set, Intercept moves the game's pressed and held keys and its
    // direction into our own buffers once per frame, so the game does not see them,
    // and Down / Held / Direction / Consume answer from those buffers instead.
    internal static class Pad
    {
        static bool _broken;
        public static bool Owning;
        public static bool ExclusivePlain;
        public static bool Active
        {
            get
            {
                if (_broken) return false;
                try { return LazyInput.IsGamepadActive; }
                catch (Exception e) { Fail(e); return false; }
            }
        }

        // The keys and direction taken from the game while Owning.
        static readonly List<GameKey> _downs = new List<GameKey>();
        static readonly List<GameKey> _helds = new List<GameKey>();
        static Vector2 _dir;

        /// <summary>
        /// Checks by reference first, so a null key is caught before GameKey's equality is used.
        /// </summary>
        static bool Missing(GameKey key) { return ReferenceEquals(key, null) || key == GameKey.None; }

        public static bool Down(GameKey key)
        {
            if (_broken || Missing(key)) return false;
            // While Owning, answers come only from the buffers Intercept filled this frame.
            if (Owning) return _downs.Contains(key);
            try { return LazyInput.GetKeyDown(key); }
            catch (Exception e) { Fail(e); return false; }
        }

        public static bool Held(GameKey key)
        {
            if (_broken || Missing(key)) return false;
            if (Owning) return _helds.Contains(key);
            try { return LazyInput.GetKey(key); }
            catch (Exception e) { Fail(e); return false; }
        }

        public static void Consume(GameKey key)
        {
            if (_broken || Missing(key)) return;
            // Only the buffers are changed here; the game's own lists were already emptied by
            // Intercept.
            if (Owning) { _downs.Remove(key); _helds.Remove(key); return; }
            try
            {
                LazyInput.ClearKeyDown(key);
                LazyInput.ClearKey(key);
                LazyInput.WaitForRelease(key);   // keep the game from re-reading a held press as fresh
            }
            catch (Exception e) { Fail(e); }
        }

        static FieldInfo _fPressed, _fHolded, _fDirection, _fInstance;
        static bool _fieldsResolved;

        static void ResolveFields()
        {
            if (_fieldsResolved) return;
            // Set before the lookups, so a failed resolve is never retried.
            _fieldsResolved = true;
            try
            {
                _fInstance = AccessTools.Field(typeof(LazyInput), "instance");
                _fPressed = AccessTools.Field(typeof(LazyInput), "pressedKeys");
                _fHolded = AccessTools.Field(typeof(LazyInput), "holdedKeys");
                _fDirection = AccessTools.Field(typeof(LazyInput), "direction");
            }
            catch (Exception e) { Plugin.Log.LogWarning("Gamepad: input fields not found: " + e.Message); }
        }

        public static void Intercept(object caller)
        {
            if (_broken) return;
            if (caller != null)
            {
                ResolveFields();
                object inst = null;
                try { inst = _fInstance != null ? _fInstance.GetValue(null) : null; } catch { }
                // Other LazyInput objects are left alone; only the static instance is drained.
                if (inst != null && !ReferenceEquals(caller, inst)) return;   // someone else's instance: leave it be
            }
            if (!Owning)
            {
                // After ownership is released, the leftover buffers are cleared once so stale
                // presses do not carry over.
                if (_downs.Count > 0 || _helds.Count > 0) { _downs.Clear(); _helds.Clear(); _dir = Vector2.zero; }
                return;
            }
            ResolveFields();
            try
            {
                if (_fInstance == null) return;
                object inst = _fInstance.GetValue(null);
                if (inst == null) return;
                // The buffers are reset every frame, so keys left over from the last frame never
                // linger.
                _downs.Clear(); _helds.Clear(); _dir = Vector2.zero;
                if (_fPressed != null)
                {
                    List<GameKey> p = _fPressed.GetValue(inst) as List<GameKey>;
                    // The keys are moved rather than copied: clearing the game's list is what
                    // hides the press from the game.
                    if (p != null && p.Count > 0) { _downs.AddRange(p); p.Clear(); }
                }
                if (_fHolded != null)
                {
                    List<GameKey> h = _fHolded.GetValue(inst) as List<GameKey>;
                    if (h != null && h.Count > 0) { _helds.AddRange(h); h.Clear(); }
                }
                if (_fDirection != null)
                {
                    _dir = (Vector2)_fDirection.GetValue(inst);
                    _fDirection.SetValue(inst, Vector2.zero);   // the game reads stick and d-pad as one Direction()
                }
            }
            catch (Exception e) { Fail(e); }
        }


        public static Vector2 Direction()
        {
            if (_broken) return Vector2.zero;
            if (Owning) return _dir;
            try { return LazyInput.GetDirection(); }
            catch (Exception e) { Fail(e); return Vector2.zero; }
        }

        // The glyph for a key as it appears in the game's prompt bar right now,
        // default icon type, without multi-key combinations.
        public static string Glyph(GameKey key)
        {
            if (_broken || Missing(key)) return "";
            try
            {
                string id = ControllerIconLibrary.GetIconId(key, GameKeyIconType.Default, showMultiKeyCombinations: false);
                return string.IsNullOrEmpty(id) ? "" : id;
            }
            catch (Exception e) { Fail(e); return ""; }
        }

        static FieldInfo[] _keyFields;
        static FieldInfo[] KeyFields()
        {
            if (_keyFields != null) return _keyFields;
            try
            {
                // Built only once and cached; if reflection fails, the cache stays an empty array.
                _keyFields = typeof(GameKey).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(GameKey)).ToArray();
            }
            catch { _keyFields = new FieldInfo[0]; }
            return _keyFields;
        }

        // A key from its action's name: the game's own lookup first, then the
        // static fields by reflection, ignoring case.
        public static GameKey Parse(string name, GameKey fallback)
        {
            if (string.IsNullOrEmpty(name)) return fallback;
            name = name.Trim();
            if (name.Length == 0) return fallback;
            try
            {
                // The game's lookup is tried first; only if it finds nothing or throws does the
                // case-insensitive field scan run.
                GameKey hit = Enumeration.GetByStaticFieldName<GameKey>(name);
                if (hit != null) return hit;
            }
            catch { }   // fall back to the static fields below
            foreach (FieldInfo f in KeyFields())
                if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                    if (f.GetValue(null) is GameKey gk) return gk;
            Plugin.Log.LogWarning("Gamepad: unknown action '" + name + "', using " + fallback + ". Known: " + string.Join(", ", KeyFields().Select(f => f.Name).ToArray()));
            return fallback;
        }

        // Does a chord's spec name the left-stick click?
        public static bool UsesL3(Chord c)
        {
            if (c == null || c.IsNone || string.IsNullOrEmpty(c.Spec)) return false;
            foreach (string p in c.Spec.Split('+'))
                if (string.Equals(p.Trim(), "LeftStick", StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        // A main key with the modifiers held together with it; a bare key is the
        // chord with no modifiers.
        public sealed class Chord
        {
            public GameKey Main = GameKey.None;
            public readonly List<GameKey> Mods = new List<GameKey>();
            /// <summary>
            /// A chord counts as none whenever its main key is missing, whatever modifiers it has.
            /// </summary>
            public bool IsNone { get { return Missing(Main); } }
            public string Spec;
        }

        static readonly string[] ModifierNames = { "LeftTrigger", "RightTrigger", "RightBumper" };
        static List<GameKey> _modifiers;
        /// <summary>
        /// Names that fail to parse are left out; ChordDown caches this list on first use.
        /// </summary>
        static List<GameKey> Modifiers()
        {
            List<GameKey> mods = new List<GameKey>();
            foreach (string n in ModifierNames)
            {
                GameKey k = Parse(n, GameKey.None);
                if (!Missing(k)) mods.Add(k);
            }
            return mods;
        }

        // A spec is tokens joined by "+", the last of which is the key the action
        // fires on (and the one named in prompts). Unknown tokens are dropped with
        // the same logging Parse gives.
        public static Chord ParseChord(string spec, string fallbackSpec)
        {
            Chord c = new Chord { Spec = spec };
            string s = (spec ?? "").Trim();
            // An empty spec or "None" gives a chord that never fires, and fallbackSpec is not
            // tried.
            if (s.Length == 0 || string.Equals(s, "None", StringComparison.OrdinalIgnoreCase)) return c;
            string[] tok = s.Split('+');
            for (int i = 0; i < tok.Length; i++)
            {
                GameKey k = Parse(tok[i], GameKey.None);
                if (Missing(k)) continue;
                // Position decides the role: "LeftTrigger+A" gives modifier LeftTrigger and main
                // key A. If the last token is unknown, no main key is set.
                if (i == tok.Length - 1) c.Main = k; else c.Mods.Add(k);
            }
            // The fallback is parsed with no further fallback, so this recursion goes at most one
            // level deep.
            if (Missing(c.Main) && !string.IsNullOrEmpty(fallbackSpec)) return ParseChord(fallbackSpec, null);
            return c;
        }

        public static bool ChordDown(Chord c)
        {
            if (c == null || c.IsNone) return false;
            foreach (GameKey m in c.Mods) if (!Held(m)) return false;
            // With ExclusivePlain, a chord without modifiers does not fire while
            // any other modifier is held; its own key is held while it is pressed.
            if (c.Mods.Count == 0 && ExclusivePlain)
            {
                // Built lazily, because Parse may log warnings and needs the game's key table to
                // be ready.
                if (_modifiers == null) _modifiers = Modifiers();
                foreach (GameKey m in _modifiers) if (m != c.Main && Held(m)) return false;
            }
            return Down(c.Main);
        }

        // The main key only; the modifiers belong to whatever else is bound to them.
        public static void ConsumeChord(Chord c)
        {
            if (c == null || c.IsNone) return;
            // Consume also removes the key from the held buffer while Owning.
            Consume(c.Main);
        }

        // The modifiers' glyphs followed by the main key's.
        public static string Glyphs(Chord c)
        {
            if (c == null || c.IsNone) return "";
            string g = "";
            foreach (GameKey m in c.Mods) g += Glyph(m);
            return g + Glyph(c.Main);
        }

        // Any failure turns gamepad support off for the session.
        static void Fail(Exception e)
        {
            // The flag is never cleared, so every input call returns its neutral value until
            // restart.
            _broken = true;
            Plugin.Log.LogWarning("Gamepad support is off: " + e.Message);
        }

        // Steps from the arrows, d-pad or stick: once when the direction changes,
        // then repeating while it is held.
        static float _navAt;
        static int _lastX, _lastY;

        public static void Nav(out int dx, out int dy)
        {
            dx = dy = 0;
            if (_broken) return;
            int x = 0, y = 0;
            // Keys and d-pad take priority over the stick; left wins over right and up over down
            // when both are held.
            if (Held(GameKey.Left) || Held(GameKey.DpadLeft)) x = -1;
            else if (Held(GameKey.Right) || Held(GameKey.DpadRight)) x = 1;
            if (Held(GameKey.Up) || Held(GameKey.DpadUp)) y = -1;
            else if (Held(GameKey.Down) || Held(GameKey.DpadDown)) y = 1;
            if (x == 0 && y == 0)
            {
                Vector2 dir = Direction();
                if (dir.x < -0.5f) x = -1; else if (dir.x > 0.5f) x = 1;
                // The stick's y axis points up, so it is inverted to match screen steps where up
                // is -1. The dead zone is 0.5.
                if (dir.y > 0.5f) y = -1; else if (dir.y < -0.5f) y = 1;
            }
            // Releasing resets the last direction, so the next press steps at once.
            if (x == 0 && y == 0) { _lastX = _lastY = 0; return; }
            // A new direction steps immediately and then waits 0.35 s before it starts repeating.
            if (x != _lastX || y != _lastY) { _navAt = Time.unscaledTime + 0.35f; _lastX = x; _lastY = y; dx = x; dy = y; return; }
            if (Time.unscaledTime < _navAt) return;   // repeat rate while held
            // After that first delay, the step repeats every 0.12 s while the direction is held.
            _navAt = Time.unscaledTime + 0.12f;
            dx = x; dy = y;
        }

        // Logs the keys down this frame and the active window, so it shows
        // whether a press reaches us at all.
        public static void LogPressed()
        {
            if (_broken) return;
            List<string> names = new List<string>();
            foreach (FieldInfo f in KeyFields())
            {
                try
                {
                    // Some static fields may hold null; those are skipped without logging.
                    GameKey k = f.GetValue(null) as GameKey;
                    if (Missing(k)) continue;
                    if (Down(k)) names.Add(f.Name);
                }
                catch { }
            }
            if (names.Count == 0) return;
            string window = "-";
            try { LazyWidgetBase w = LazyWindowsStackController.ActiveWindow; if (w != null) window = w.GetType().Name; } catch { }
            Plugin.Log.LogInfo("Gamepad down: " + string.Join(", ", names.ToArray()) + "   (window: " + window + ")");
        }
    }
}
