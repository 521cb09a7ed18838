// Stand-in for the game GK2's balance data (definitions the host fills) and its constants.
using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace LazyBearTechnology
{
    /// <summary>
    /// Plain data the host fills. GetDataOrNull searches the game-logic, quest, building and other
    /// lists in that order and returns the first entry of type T with the given id, or null.
    /// LLBase.L returns the key itself when no text exists for it.
    /// </summary>
    public class BalanceBaseObject { public string id; }
}

public class GameBalance
{
    public static GameBalance Me;
    public List<GameLogicDef> gameLogicsDefs = new List<GameLogicDef>();
    public List<QuestDef> questDefs = new List<QuestDef>();
    public List<TownBuildingDef> townBuildingDefs = new List<TownBuildingDef>();
    public List<BalanceBaseObject> otherDefs = new List<BalanceBaseObject>();

    public T GetDataOrNull<T>(string id) where T : BalanceBaseObject
    {
        return gameLogicsDefs.Cast<BalanceBaseObject>().Concat(questDefs).Concat(townBuildingDefs).Concat(otherDefs)
            .OfType<T>().FirstOrDefault(d => d.id == id);
    }
}

public class LazyExpression
{
    private readonly string _raw;
    public LazyExpression(string raw) { _raw = raw; }
    public string GetRawExpressionString() { return _raw; }
}

public class GameLogicDef : BalanceBaseObject
{
    public string dayNumber;
    public float dayTime;
    public List<LazyExpression> execExpressions = new List<LazyExpression>();
}

public class QuestPhraseRequirement { public string dayNumber; }
public class QuestFinishCheck { public List<QuestPhraseRequirement> phraseReqs = new List<QuestPhraseRequirement>(); }

public class QuestDef : BalanceBaseObject
{
    public List<LazyExpression> execExpressionsStart = new List<LazyExpression>(), execExpressionsFinish = new List<LazyExpression>();
    public QuestFinishCheck finishCheck = new QuestFinishCheck();
}

public class WGODef : BalanceBaseObject { }
public class WorldZoneDef : BalanceBaseObject { }
public class FightDef : BalanceBaseObject { public string onWinNextFightId; }
public class TownBuildingDef : BalanceBaseObject { public string vendorId; }
public class VendorDef : BalanceBaseObject { public Sprite Icon; }

public class ItemDef : BalanceBaseObject
{
    public string iconId, header;
    public string GetHeader() { return header; }
}

public class SmartExpression
{
    private readonly int _value;
    public SmartExpression(int value) { _value = value; }
    public int EvaluateInt() { return _value; }
}

public class VendorOrderDef : BalanceBaseObject
{
    public string itemId;
    public int count;
    public bool isUrgent;
    public SmartExpression happinessReward;
}

public class ConstDef
{
    public static readonly Dictionary<string, ConstDef> All = new Dictionary<string, ConstDef>();
    public int IntValue;
    public static ConstDef Get(string id) { ConstDef d; return All.TryGetValue(id, out d) ? d : null; }
}

public static class LazyConsts
{
    public static class ConstDefs { public static string[] AllDays; }
}

namespace LazyBearTechnology
{
    // The game's texts in its current language.
    public static class LLBase
    {
        public static readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
        public static bool IsCurrentLangLoaded;
        public static string CurrentLang;
        public static bool HasL(string key) { return key != null && Texts.ContainsKey(key); }
        public static string L(string key) { string s; return Texts.TryGetValue(key, out s) ? s : key; }
    }
}

public class LazySingletonSO<T> where T : class, new()
{
    public static T Instance = new T();
}

// The game's sprite atlases, by name.
public class EasySpritesCollection
{
    public readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    public bool HasSprite(string name) { return name != null && sprites.ContainsKey(name); }
    public Sprite GetSprite(string name) { return GetSprite(name, null); }
    public Sprite GetSprite(string name, Sprite fallback) { Sprite s; return name != null && sprites.TryGetValue(name, out s) ? s : fallback; }
}

namespace UnityEngine.UI
{
    // The game's icon font: a sprite tag for an icon id.
    public static class UIExtensions
    {
        public static string FontIcon(string id) { return string.IsNullOrEmpty(id) ? "" : "(" + id + ")"; }
    }
}
