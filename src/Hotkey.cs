using System;
using System.Linq;
using BepInEx.Configuration;
using UnityEngine;

namespace GK2DayPlanner
{
    // Key detection for the configurable hotkeys. Handles modifier keys (Ctrl /
    // Shift / Alt), so any combined shortcut in the mod settings works.
    internal static class Hotkey
    {
        // Returns true when the entry's main key is pressed this frame with all
        // of its modifiers held, unless a rival with the same main key and more
        // modifiers is held as well (Ctrl+Shift+W beats Shift+W). Nothing fires
        // while a shortcut is being captured in the settings.
        internal static bool Down(ConfigEntry<KeyboardShortcut> entry, params ConfigEntry<KeyboardShortcut>[] rivals)
        {
            try
            {
                if (entry == null) return false;
                // While the settings are capturing a shortcut, the keypress belongs to the
                // capture.
                if (SaSettings.Capturing()) return false;
                KeyboardShortcut s = entry.Value;
                if (s.MainKey == KeyCode.None) return false;
                // GetKeyDown is true for one frame only, so holding the key does not repeat the
                // action.
                if (!Input.GetKeyDown(s.MainKey)) return false;
                if (!Held(s)) return false;
                int held = s.Modifiers.Count();
                if (rivals != null)
                    foreach (ConfigEntry<KeyboardShortcut> rv in rivals)
                    {
                        // An entry passed in its own rival list is skipped; otherwise it could
                        // never beat itself.
                        if (rv == null || rv == entry) continue;
                        KeyboardShortcut o = rv.Value;
                        // Only a rival with strictly more modifiers wins, so two shortcuts with
                        // equally many modifiers can both fire.
                        if (o.MainKey == s.MainKey && o.Modifiers.Count() > held && Held(o)) return false;
                    }
                return true;
            }
            catch { return false; }
        }

        // Every modifier of the shortcut held right now. Other keys held
        // alongside are not examined.
        private static bool Held(KeyboardShortcut s)
        {
            // A shortcut with no modifiers is always held, so the bare main key is enough.
            foreach (KeyCode m in s.Modifiers)
                if (!Input.GetKey(m)) return false;
            return true;
        }
    }
}
