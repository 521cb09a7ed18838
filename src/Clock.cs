using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace GK2DayPlanner
{
    // The game's clock, read from the save's environment data.
    // TimeOfDay 0.25 is morning and 0.75 is night.
    internal static class Clock
    {
        public const float DayStart = 0.25f, NightStart = 0.75f; // the game's own morning and night
        /// <summary>
        /// Read as a static field, since GetValue is given no instance. When it is missing,
        /// realDayMinutes stays 0.
        /// </summary>
        private static readonly FieldInfo EngineCache = AccessTools.Field(typeof(EnvironmentData), "envEngineCache");

        /// <summary>
        /// A _lastT below zero means there is no baseline yet.
        /// </summary>
        private static float _lastT = -1f, _lastReal;
        /// <summary>
        /// Below zero means no estimate yet.
        /// </summary>
        private static float _rate = -1f;        // day fraction per real second, smoothed
        private static float _sinceMove;         // real seconds the clock has not moved for

        /// <summary>The game's time of day 0..1 and the engine's gameplay day length in minutes.</summary>
        public static bool TryRead(out float t, out float realDayMinutes)
        {
            t = 0f; realDayMinutes = 0f;
            try
            {
                GameSave save = MainGame.Instance != null ? MainGame.Instance.GameSave : null;
                var data = save != null ? save.environmentData : null;
                if (data == null) return false;
                // Wraps into 0..1, so 1.1 reads as 0.1.
                t = Mathf.Repeat(data.TimeOfDay, 1f);
                var engine = EngineCache != null ? EngineCache.GetValue(null) as EnvironmentEngine : null;
                if (engine != null) realDayMinutes = Traverse.Create(engine).Field("gameplayDayInMinutes").GetValue<float>();
                return true;
            }
            catch { return false; }
        }

        /// <summary>Feeds the rate estimate at most every two real seconds,
        /// and counts the time the clock has stood still.</summary>
        public static void Sample()
        {
            float t, realDayMinutes;
            // A failed read drops the baseline, so the next good read starts a new stretch.
            if (!TryRead(out t, out realDayMinutes)) { _lastT = -1f; return; }
            float real = Time.unscaledTime;
            if (_lastT < 0f) { _lastT = t; _lastReal = real; return; }
            float dr = real - _lastReal;
            // The baseline is left alone here, so the next sample measures the whole stretch since
            // the last one.
            if (dr < 2f) return; // too soon: the next sample covers the stretch
            float dt = t - _lastT;
            // Example: from 0.98 to 0.02 gives -0.96, which becomes 0.04.
            if (dt < -0.5f) dt += 1f; // through midnight
            // A step back, or more than a fifth of a day in one sample, also throws away the rate,
            // because it is not the clock's normal pace.
            if (dt < 0f || dt > 0.2f) { _lastT = t; _lastReal = real; _rate = -1f; return; } // a jump: start over
            float d = dt / dr;
            // Negative steps were rejected above, so this branch only sees a clock that did not
            // move. Moving steps blend half the old rate with half the new: 0.001 and 0.002 give
            // 0.0015.
            if (d <= 0f) _sinceMove += dr;
            else { _sinceMove = 0f; _rate = _rate < 0f ? d : Mathf.Lerp(_rate, d, 0.5f); }
            _lastT = t; _lastReal = real;
        }

        /// <summary>Real seconds per game day: the measured rate, else the gameplay day length, else -1.</summary>
        private static float RealSecondsPerDay(float dayMin)
        {
            // While the clock stands still, no real minutes are shown, even if a rate is known.
            if (_sinceMove > 0f) return -1f; // the clock is standing still
            // Example: 1/1440 of a day per second gives 1440 s, which is 24 minutes.
            if (_rate > 0f) return 1f / _rate;
            // Example: 24 minutes at timeScale 2 gives 720 s. The floor of 0.01 keeps a timeScale
            // of 0 from dividing by zero.
            if (dayMin > 0.01f) return dayMin * 60f / Mathf.Max(Time.timeScale, 0.01f);
            return -1f;
        }

        /// <summary>The game's own markers only: 0.25 morning, night at 0.75.</summary>
        public static bool IsDay(float t) { return t >= DayStart && t < NightStart; }
        /// <summary>
        /// Floors whole minutes of a wrapped fraction: 0.5 gives "12:00" and 0.999 gives "23:58".
        /// </summary>
        public static string Hhmm(float fraction) { int m = Mathf.FloorToInt(Mathf.Repeat(fraction, 1f) * 1440f); return (m / 60).ToString("00") + ":" + (m % 60).ToString("00"); }
        /// <summary>The clock text: the time, whether it is day, and the time left until the next change,
        /// with the real minutes when they are known.</summary>
        public static bool Read(out string time, out bool day, out string left)
        {
            // When the read fails, the texts are empty and day is reported as true.
            time = ""; left = ""; day = true;
            float t, realDayMinutes;
            if (!TryRead(out t, out realDayMinutes)) return false;
            day = IsDay(t);
            // Example: at night with t 0.8, 0.25 - 0.8 = -0.55 wraps to 0.45, shown as "10:48". By
            // day with t 0.5, it is 0.25, shown as "06:00".
            float remaining = Mathf.Repeat((day ? NightStart : DayStart) - t, 1f);
            time = Hhmm(t); left = Hhmm(remaining);
            float realPerDay = RealSecondsPerDay(realDayMinutes);
            // Example: 0.25 of a 1440 s day is 360 s, which is 6 real minutes.
            if (realPerDay > 0f) { float minLeft = remaining * realPerDay / 60f;
                // Under one minute shows its own text instead of rounding to 0.
                left += " · " + (minLeft < 1f ? L10n.T("RealLessMin") : L10n.F("RealMin", Mathf.RoundToInt(minLeft))); }
            return true;
        }

        // Sun and moon icons, drawn from pixel rows.
        private static Sprite _sun, _moon;
        /// <summary>
        /// Each grid is 9 by 9. Draw takes the width from the first row, so every row must be that
        /// long.
        /// </summary>
        private static readonly string[] SunPixels = {"....#....", ".#.....#.", "...###...", "..#####..", "#.#####.#", "..#####..", "...###...", ".#.....#.", "....#...."};
        private static readonly string[] MoonPixels = {"...###...", "..###....", ".###.....", ".###.....", ".###.....", ".###.....", ".####....", "..#####..", "...###..."};
        /// <summary>The icon of the next change.</summary>
        public static Sprite NextIcon(bool day)
        {
            // Day shows the moon (what comes next); night shows the sun. Cached.
            return day ? (_moon ?? (_moon = Draw(MoonPixels, new Color32(216, 224, 244, 255))))
                       : (_sun ?? (_sun = Draw(SunPixels, new Color32(245, 197, 66, 255))));
        }
        private static Sprite Draw(string[] rows, Color32 ink)
        {
            try
            {
                // An empty or ragged grid throws here and yields null. The caller's cache then
                // stays empty and drawing is tried again on the next call.
                int h = rows.Length, w = rows[0].Length;
                var tex = new Texture2D(w, h, TextureFormat.RGBA32, false) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
                var clear = new Color32(0, 0, 0, 0);
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        tex.SetPixel(x, h - 1 - y, rows[y][x] == '#' ? (Color)ink : clear);
                // SetPixel only takes effect on the GPU copy after Apply.
                tex.Apply();
                return Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100f);
            }
            catch { return null; }
        }
    }
}
