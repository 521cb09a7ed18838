/*
 * Shows text as a normal speech bubble through Bubble.Talk, returning false for empty text or when
 * the call throws, which is logged as a warning.
 */
using System;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;

namespace GK2DayPlanner
{
    static class Thought
    {
        public static bool Say(string text)
        {
            if (string.IsNullOrEmpty(text)) return false;
            try
            {
                Bubble.Talk(new PhraseData(true, null, text, null, null,
                    SpeechBubbleType.Normal, UIBasicBubble.ForceCornerPosition.Off, 0f, false));
                return true;
            }
            catch (Exception e) { Plugin.Log.LogWarning("Thought bubble failed: " + e.Message); return false; }
        }
    }
}
