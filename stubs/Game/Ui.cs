// Stand-in for the game GK2's HUD, windows, tooltips and thought bubbles. Bubble.Talk shows the
// thought: it prints it.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Plain holders: UITooltip and Bubble only record and print what they are given, and PhraseData
/// keeps just the text.
/// </summary>
public class HUD : MonoBehaviour
{
    private GameObject leftUpGroup;
    private TextMeshProUGUI happinessLabel;
    private RectTransform techPointsPanel;
    public void Set(GameObject group, TextMeshProUGUI likes, RectTransform techPanel)
    {
        leftUpGroup = group; happinessLabel = likes; techPointsPanel = techPanel;
    }
}

public class LazyWidgetBase : MonoBehaviour { }
public class UIBuildingWindow : LazyWidgetBase { }

public static class LazyWindowsStackController
{
    public static LazyWidgetBase ActiveWindow;
    public static bool HasAnyModalWindowOpened;
}

public static class UIMouseTooltip
{
    public static readonly Dictionary<GameObject, Action> Custom = new Dictionary<GameObject, Action>();
    public static void AttachCustom(GameObject go, Action show) { Custom[go] = show; }
}

public static class UITooltip
{
    public static string Shown;
    public static void ShowSimpleInfo(Transform at, string text, Vector2 offset, string title)
    {
        Shown = title + ": " + text;
        Console.WriteLine("[tooltip] " + Shown);
    }
}

public enum SpeechBubbleType { Normal, Think }

public class UIBasicBubble { public enum ForceCornerPosition { Off, On } }

public class PhraseData
{
    public readonly string text;
    public PhraseData(bool isThought, string speaker, string text, string voice, string anim,
        SpeechBubbleType type, UIBasicBubble.ForceCornerPosition corner, float delay, bool wait)
    {
        this.text = text;
    }
}

public static class Bubble
{
    public static readonly List<string> Said = new List<string>();
    public static void Talk(PhraseData phrase)
    {
        Said.Add(phrase.text);
        Console.WriteLine("[thought bubble] " + phrase.text.Replace("\n", "\n                 "));
    }
}
