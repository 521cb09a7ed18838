using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using LazyBearTechnology;
using Rewired;
using UnityEngine;

namespace GK2DayPlanner
{
    // GameKeys: the keys the game itself reacts to, so a hotkey is never one of them.
    //
    // Read from the Rewired keyboard maps of every player and from the game's
    // own key bindings, and re-read at most every five seconds.
    internal static class GameKeys
    {
        /// <summary>
        /// Starts far in the past so the first call to Bound always reads, whatever unscaledTime is
        /// at startup.
        /// </summary>
        private static float _readAt = -100f;
        private static HashSet<KeyCode> _bound;
        /// <summary>
        /// Each clashing key is logged once per run, not on every frame it is pressed.
        /// </summary>
        private static readonly HashSet<KeyCode> _warned = new HashSet<KeyCode>();

        // True when a hotkey ought to be refused because the game uses the same key.
        // Only main keys with no modifier can collide; Ctrl C, Shift 4 and the others are left alone.
        public static bool Blocks(KeyboardShortcut k)
        {
            if (k.MainKey == KeyCode.None) return false;
            // Any modifier at all makes the shortcut distinct from a bare game key, so it is never
            // blocked.
            foreach (KeyCode _ in k.Modifiers) return false;
            if (!Bound().Contains(k.MainKey)) return false;
            if (_warned.Add(k.MainKey))
                Plugin.Log.LogInfo("Hotkey " + k.MainKey + " is also a game key here, so it is ignored. Pick another one (or add a modifier) in the settings.");
            return true;
        }

        private static HashSet<KeyCode> Bound()
        {
            // Uses unscaled time, so the five-second cache still expires while the game is paused
            // and timeScale is zero.
            if (_bound != null && Time.unscaledTime - _readAt < 5f) return _bound;
            _readAt = Time.unscaledTime;
            // Replaced whole, never grown: anything added on the previous look is stale.
            HashSet<KeyCode> set = new HashSet<KeyCode>();
            try
            {
                if (ReInput.isReady)
                    foreach (Player p in ReInput.players.AllPlayers)
                    {
                        if (p == null) continue;
                        // Only keyboard maps are read; mouse and pad bindings cannot clash with a
                        // keyboard hotkey.
                        foreach (ControllerMap m in p.controllers.maps.GetAllMaps(ControllerType.Keyboard))
                        {
                            if (m == null) continue;
                            foreach (ActionElementMap e in m.AllMaps)
                                if (e != null && e.keyCode != KeyCode.None) set.Add(e.keyCode);
                        }
                    }
            }
            catch (Exception ex)
            {
                // Rewired and the game's own bindings are read in separate try blocks, so a
                // failure in one still keeps the keys from the other.
                Plugin.Log.LogWarning("Reading the game's keys: " + ex.Message);
            }
            try
            {
                LazyBearTechnology.GameBindings gb = LazyInput.GameBindings;
                List<KeyBinding> list = gb != null ? gb.keyBindings : null;
                if (list != null)
                    foreach (KeyBinding b in list)
                        if (b != null && b.keyCode != KeyCode.None)
                            if (b.additionalKeyCodes == null || b.additionalKeyCodes.Length == 0) set.Add(b.keyCode);
            }
            catch (Exception ex)
            {
                Plugin.LogThrottled("Reading the game's key bindings: " + ex.Message);
            }
            // The cache is set even when both reads failed, so a broken read is retried only after
            // five seconds.
            _bound = set;
            return set;
        }
    }
}
