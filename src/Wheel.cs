using LazyBearTechnology;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GK2DayPlanner
{
    /// <summary>
    /// Offers this mod's entry to the shared radial-menu wheel.
    ///
    /// <para>The wheel's entries are a list kept in the application domain's data under
    /// <c>gk2kit.wheel.v1</c>. Each entry is a dictionary of plain values: the mod's name, an id,
    /// a label delegate, an open delegate and an icon delegate. Any mod can read this list
    /// without referencing this assembly.</para>
    ///
    /// <para>The icon is looked up only when the wheel asks for it, so this mod ships no icon asset.</para>
    /// </summary>
    internal static class Wheel
    {
        private const string Key = "gk2kit.wheel.v1";
        private const string ModName = "Thoughtful Week";
        private const string EntryId = "week";
        private const string FallbackIcon = "i_notebook";

        private static Dictionary<string, object> _entry;
        private static string _logged;
        private static bool _missLogged;

        /// <summary>The shared list of wheel entries, created where a later domain caller will find it.</summary>
        private static List<Dictionary<string, object>> Entries()
        {
            var domain = AppDomain.CurrentDomain;
            // Every mod that shares the list must lock on this same object, or two first callers
            // could each store a fresh list and one mod's entries would be lost.
            lock (typeof(AppDomain))
            {
                // The list travels between mods as plain framework types, so a value of any other
                // type under the key reads as absent and gets replaced.
                var list = domain.GetData(Key) as List<Dictionary<string, object>>;
                if (list != null) return list;
                list = new List<Dictionary<string, object>>();
                domain.SetData(Key, list);
                return list;
            }
        }

        /// <summary>True when an entry is this mod's, recognised by its <c>mod</c> and <c>id</c>.</summary>
        private static bool Same(Dictionary<string, object> e)
        {
            object mod, id;
            return e != null
                && e.TryGetValue("mod", out mod) && ModName.Equals(mod as string)
                && e.TryGetValue("id", out id) && EntryId.Equals(id as string);
        }

        /// <summary>Offers the label closure, the opener and the icon finder to the wheel's entry list: a repeat replaces the earlier entry of the same mod and id.</summary>
        internal static void Add(Func<string> label, Action open)
        {
            try
            {
                var entry = new Dictionary<string, object>
                {
                    { "mod", ModName },
                    { "id", EntryId },
                    { "label", label },
                    { "open", open },
                    { "icon", (Func<Sprite>)Icon },
                };
                var list = Entries();
                // Other mods may read or change the list from their own code, so each edit holds
                // the list's own lock.
                lock (list)
                {
                    // Dropping earlier entries with the same mod and id first keeps one entry per
                    // mod even after a reload adds again.
                    list.RemoveAll(Same);
                    list.Add(entry);
                }
                // Kept so that removal takes out exactly this dictionary, not an entry a later add
                // put in its place.
                _entry = entry;
                Diag.Log("wheel: entry Thoughtful Week/week added to gk2kit.wheel.v1 (" + list.Count + " entries now); its icon is looked up when the wheel first asks");
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning("Wheel entry not added: " + ex.Message);
            }
        }

        /// <summary>Removes this mod's entry from the wheel's entry list; harmless when nothing was added.</summary>
        internal static void Remove()
        {
            try
            {
                if (_entry == null) return;
                var list = Entries();
                // Removes by reference: if another call has already replaced the entry, this one
                // leaves the newer entry in place.
                lock (list) { list.Remove(_entry); }
                _entry = null;
            }
            catch { /* best effort */ }
        }

        private static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

        /// <summary>The named sprite from the game's atlases, by its atlas key; found sprites are cached.</summary>
        private static Sprite Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Sprite cached;
            // A cached sprite whose Unity object has been destroyed compares equal to null, so it
            // is looked up again.
            if (Sprites.TryGetValue(name, out cached) && cached != null) return cached;
            var world = LazySingletonSO<EasySpritesCollection>.Instance;
            // Checking the atlas first means a missing name yields null without a call to fetch
            // it.
            if (world == null || !world.HasSprite(name)) return null;
            var sprite = world.GetSprite(name, null);
            if (sprite != null) Sprites[name] = sprite;
            return sprite;
        }

        /// <summary>The entry's icon: this day's portrait, or <c>i_notebook</c> when the atlases hold no such portrait; null when neither is in the game's atlases, and the wheel shows a letter then.</summary>
        private static Sprite Icon()
        {
            try
            {
                string name = null;
                Sprite sprite = null;
                string today = null;
                // A failure to get today's id only means the notebook icon is used.
                try { today = Week.TodayId(); }
                catch { }
                if (!string.IsNullOrEmpty(today))
                {
                    name = today;
                    sprite = Find(today);
                }
                if (sprite == null)
                {
                    name = FallbackIcon;
                    sprite = Find(FallbackIcon);
                }
                if (sprite != null)
                {
                    // The info log repeats only when the chosen sprite name changes, not on each
                    // time the wheel asks.
                    if (_logged != name)
                    {
                        _logged = name;
                        Plugin.Log.LogInfo("Wheel icon: game sprite " + name + " (" + sprite.rect.width + "x" + sprite.rect.height + ")");
                    }
                    Diag.Changed("wheel-icon", name,
                        "wheel: Thoughtful Week/week icon is the game sprite " + name
                        + " (" + sprite.rect.width + "x" + sprite.rect.height + ")");
                    return sprite;
                }
                // The miss is logged once per session, even if the portrait name changes later.
                if (!_missLogged)
                {
                    _missLogged = true;
                    Plugin.Log.LogInfo("Wheel icon: neither " + today + " nor i_notebook is in the game's atlases; the wheel shows a letter");
                }
                Diag.Once("wheel-icon-miss", "wheel: Thoughtful Week/week icon: neither " + today + " nor i_notebook is in the game's atlases, a letter is shown");
            }
            catch { /* best effort */ }
            // Every failure, and the case where neither sprite is found, ends here with null.
            return null;
        }
    }
}
