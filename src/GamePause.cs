using System;
using System.Reflection;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;

namespace GK2DayPlanner
{
    // GamePause: stop the game world while the window is open.
    //
    // On close it only releases a pause this mod holds, so a pause the game
    // made on its own is left alone.
    internal static class GamePause
    {
        private static bool _ours;
        private static MethodInfo _pause, _unpause;

        // Pause now if this mod asked for it; remember that it did.
        public static void Acquire()
        {
            // Calling Acquire twice never pauses twice and never takes ownership of a pause twice.
            if (_ours) return;
            Plugin p = Plugin.Instance;
            if (p == null || p.PauseGame == null || !p.PauseGame.Value) return;
            try
            {
                MainGame g = MainGame.Instance;
                if (g == null || g.gameState != MainGame.GameState.InGame) return;
                // A pause already in place is not taken over, so Release will not lift it.
                if (MainGame.IsGamePaused) return; // already the game's own pause
                // Looked up by name through reflection once, then cached.
                if (_pause == null) _pause = AccessTools.Method(typeof(MainGame), "PauseGame");
                if (_pause == null) { Plugin.Log.LogWarning("Pause: MainGame.PauseGame not found"); return; }
                _pause.Invoke(g, null);
                // Set only after the call returns; a throwing call leaves the pause unowned.
                _ours = true;
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning("Pause failed: " + ex.Message);
            }
        }

        // Resume, but only if this mod is what paused.
        public static void Release()
        {
            if (!_ours) return;
            // Cleared before any early return, so ownership is given up even when the unpause is
            // skipped or fails.
            _ours = false;
            try
            {
                // Another window still open: leave the game paused for it.
                if (LazyWindowsStackController.HasAnyModalWindowOpened) return;
                MainGame g = MainGame.Instance;
                // Someone else already unpaused, so there is nothing to undo.
                if (g == null || !MainGame.IsGamePaused) return;
                if (_unpause == null) _unpause = AccessTools.Method(typeof(MainGame), "UnpauseGame");
                if (_unpause == null) { Plugin.Log.LogWarning("Pause: MainGame.UnpauseGame not found"); return; }
                _unpause.Invoke(g, null);
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning("Unpause failed: " + ex.Message);
            }
        }
    }
}
