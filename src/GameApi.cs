using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace GK2DayPlanner
{
    // GameApi: adapters over the game's assemblies.
    //
    // GameApi names each thing once, so a changed API is caught here
    // instead of at runtime in the middle of something else.
    internal static class GameApi
    {
        // True only while a save is loaded, so callers skip main menu and load save.
        public static bool InGame()
        {
            try
            {
                MainGame g = MainGame.Instance;
                // Any throw from the game's state, such as a teardown between scenes, is read as
                // "not in game" rather than reaching the caller.
                return g != null && g.gameState == MainGame.GameState.InGame && MainGame.PlayerData != null;
            }
            catch { return false; }
        }

        // The slot being played: the plan is kept per slot.
        public static string SlotKey()
        {
            try
            {
                MainGame g = MainGame.Instance;
                string n = (g != null && g.SaveSlotData != null) ? g.SaveSlotData.slotName : null;
                if (string.IsNullOrEmpty(n)) return null;
                // A trailing "_backup_" and digits is stripped, so a slot restored from a backup
                // keeps the same plan key. "slot1_backup_3" becomes "slot1".
                return Regex.Replace(n, @"_backup_\d+$", "");
            }
            catch { return null; }
        }

        public static string Lang() { return GameLang.Code(); }

        public static string L(string key)
        {
            // Unknown keys give null rather than whatever the game returns for a missing key, so
            // callers can fall back with ??.
            try { return LLBase.HasL(key) ? LLBase.L(key) : null; }
            catch { return null; }
        }

        public static ItemDef ItemDef(string id)
        {
            try { return GameBalance.Me.GetDataOrNull<ItemDef>(id); }
            catch { return null; }
        }

        public static string ItemName(string id, bool isGroup)
        {
            ItemDef d = ItemDef(id);
            if (d != null)
            {
                // An empty header counts as no header and falls through to the localized key, then
                // to the raw id.
                try { string n = d.GetHeader(); if (!string.IsNullOrEmpty(n)) return n; }
                catch { }
            }
            return L(id) ?? id;
        }
        public static string ItemIcon(string id, bool isGroup)
        {
            ItemDef d = ItemDef(id);
            return d == null ? null : d.iconId;
        }

        // Sprite by icon id, the same lookup the game uses.
        public static Sprite Sprite(string iconId)
        {
            if (string.IsNullOrEmpty(iconId)) return null;
            // Any failure in the sprite lookup gives null, the same as an empty icon id.
            try { return LazySingletonSO<EasySpritesCollection>.Instance.GetSprite(iconId); }
            catch { return null; }
        }

        // A group need's alternatives: none are resolved, so the list is empty.
        public static List<ItemDef> GroupDefs(string groupNeedId)
        {
            return new List<ItemDef>();
        }

        // The FontIcon tag for an item or group ("" for anything the font does not carry).
        public static string IconTag(string id)
        {
            if (string.IsNullOrEmpty(id)) return "";
            // A null from the font is turned into "" too, so callers can concatenate without
            // checks.
            try { return UIExtensions.FontIcon(id) ?? ""; }
            catch { return ""; }
        }
    }
}
