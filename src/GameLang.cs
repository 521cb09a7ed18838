using UnityEngine;

namespace GK2DayPlanner
{
    // The language the game is running in, for the translated notes. The game
    // exposes it once it has loaded its text (LLBase.IsCurrentLangLoaded, then
    // LLBase.CurrentLang). LLBase.CurrentLang changes while the game is still
    // starting, so what it holds early is not always the real one. The value is
    // taken as real once it has not changed for a moment; until then the
    // language the game first reports is what is returned. Empty when the game
    // has not said a language at all.
    internal static class GameLang
    {
        private static string _stable;
        private static string _seen;
        private static float _seenAt;
        private const float Settle = 0.6f;

        public static string Code()
        {
            string cur = null;
            try { if (LazyBearTechnology.LLBase.IsCurrentLangLoaded) cur = LazyBearTechnology.LLBase.CurrentLang; }
            catch { }
            if (string.IsNullOrEmpty(cur)) return _stable ?? "";
            // The first language seen is adopted at once.
            if (_stable == null) return _stable = _seen = cur;
            if (cur == _stable) { _seen = cur; return cur; }
            float now = Time.unscaledTime;
            // A new value restarts the timer. Unscaled time keeps pausing out of it, and the value
            // is adopted only after 0.6 s unchanged across repeated calls.
            if (cur != _seen) { _seen = cur; _seenAt = now; }
            else if (now - _seenAt >= Settle) _stable = cur;
            return _stable;
        }
    }
}
