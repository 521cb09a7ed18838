// Stand-in for the game GK2 (its Assembly-CSharp): plain data holders with the fields and members
// the mod reads, filled by the host. No game logic runs here; the methods the mod patches with
// Harmony are real, not inlined, and keep the parameter names the patches read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LazyBearTechnology;
using UnityEngine;

/// <summary>
/// Data holders the host fills, with no game logic. Lookups return null, zero or the given default
/// when nothing matches, and PauseGame and UnpauseGame only set the flag and Time.timeScale.
/// EnvironmentEngine.RaiseNewDay lets the host fire the new-day event by hand. MultiFlagAND reports
/// true for a flag never set, and ResultFlag is true while every set flag is true, so an empty set
/// gives true.
/// </summary>
public class MainGame
{
    public enum GameState { MainMenu, Loading, InGame }
    public static MainGame Instance;
    public static PlayerData PlayerData;
    public static PlayerController PlayerController;
    public static bool IsGamePaused;
    public static WorldData WorldData { get { return Instance != null && Instance.GameSave != null ? Instance.GameSave.worldData : null; } }

    public GameState gameState;
    public GameSave GameSave;
    public SaveSlotData SaveSlotData;

    [MethodImpl(MethodImplOptions.NoInlining)] public void PauseGame() { IsGamePaused = true; UnityEngine.Time.timeScale = 0f; }
    [MethodImpl(MethodImplOptions.NoInlining)] public void UnpauseGame() { IsGamePaused = false; UnityEngine.Time.timeScale = 1f; }
}

public class SaveSlotData { public string slotName; }

public class PlayerData
{
    public readonly Dictionary<string, float> res = new Dictionary<string, float>();
    public float GetRes(string id, float defaultValue) { float v; return res.TryGetValue(id, out v) ? v : defaultValue; }
}

public enum TakenControlType { PlayerControllable, MenuControllable, Movable }
public enum DisabledStateType { Dead, Sleeping, Cutscene }

// True while every flag that is set says true.
public class MultiFlagAND<T>
{
    private readonly Dictionary<T, bool> _flags = new Dictionary<T, bool>();
    public void SetFlag(T flag, bool value) { _flags[flag] = value; }
    public bool GetFlag(T flag) { bool v; return !_flags.TryGetValue(flag, out v) || v; }
    public bool ResultFlag { get { return _flags.Values.All(v => v); } }
}

public class PlayerController
{
    private MultiFlagAND<TakenControlType> playerTakenControlMultiFlag = new MultiFlagAND<TakenControlType>();
    private MultiFlagAND<DisabledStateType> playerDisabledStateMultiFlag = new MultiFlagAND<DisabledStateType>();
    public MultiFlagAND<TakenControlType> TakenControl { get { return playerTakenControlMultiFlag; } }
}

public class GameSave
{
    public EnvironmentData environmentData = new EnvironmentData();
    public KnowledgeSystem knowledgeSystem = new KnowledgeSystem();
    public QuestSystemData questSystemData = new QuestSystemData();
    public WorldData worldData = new WorldData();
    public VendorSystem vendorSystem = new VendorSystem();
}

public class EnvironmentData
{
    private static EnvironmentEngine envEngineCache;
    public float TimeOfDay;
    public int CurrentDayNumber, NextDayNumber, Day;
    public static void SetEngine(EnvironmentEngine engine) { envEngineCache = engine; }
}

public class EnvironmentEngine
{
    private float gameplayDayInMinutes;
    public EnvironmentEngine(float gameplayDayInMinutes) { this.gameplayDayInMinutes = gameplayDayInMinutes; }
    public static event Action<int> OnNewDayStartedWithDayNumber;
    public static void RaiseNewDay(int dayNumber) { if (OnNewDayStartedWithDayNumber != null) OnNewDayStartedWithDayNumber(dayNumber); }
}

public class KnowledgeSystem
{
    public List<string> visitedWorldZones = new List<string>(), knownMapZones = new List<string>(),
        unlockedBuildings = new List<string>(), activeMapFightIcons = new List<string>(), unlockedVendorsForOrders = new List<string>();
}

public enum QuestStatus { NotStarted, Started, Finished, CompletedAndFinished }

public class QuestSystemData
{
    public readonly Dictionary<string, QuestStatus> quests = new Dictionary<string, QuestStatus>();
    public bool IsQuestInStatus(string id, QuestStatus status) { QuestStatus s; return quests.TryGetValue(id, out s) && s == status; }
}

public class WorldData
{
    public List<GameSceneData> gameSceneDataList = new List<GameSceneData>();
    public List<WorldZoneData> zones = new List<WorldZoneData>();
    public WorldZoneData GetWorldZoneDataById(string id) { return zones.FirstOrDefault(z => z.id == id); }
}

public class GameSceneData { public List<WgoData> wgoDataList = new List<WgoData>(); }

public class WgoData
{
    public string id;
    public readonly Dictionary<string, float> res = new Dictionary<string, float>();
    public CraftComponent CraftComponent;
    public float GetGameRes(string key) { float v; return res.TryGetValue(key, out v) ? v : 0f; }
}

public class CraftComponent { public bool IsStarted; public object CurrentCraftElement; }

public class WorldZoneData
{
    public string id;
    public readonly Dictionary<string, int> townPalettes = new Dictionary<string, int>();
    public int CountItemsOnTownPalettes(string itemId) { int n; return townPalettes.TryGetValue(itemId, out n) ? n : 0; }
}

public class ObjectLinkedToDefinition<T> where T : BalanceBaseObject
{
    public string id;
    public T Definition { get { return GameBalance.Me != null ? GameBalance.Me.GetDataOrNull<T>(id) : null; } }
}

public enum VendorOrderState { ACTIVE, FINISHED }
public class VendorOrderData : ObjectLinkedToDefinition<VendorOrderDef> { public VendorOrderState State; public int Count; }
public class Vendor : ObjectLinkedToDefinition<VendorDef> { public int CurTier = 1; }

public class VendorSystem
{
    public List<ValueTuple<VendorOrderData, Vendor>> orders = new List<ValueTuple<VendorOrderData, Vendor>>();
    public List<ValueTuple<VendorOrderData, Vendor>> GetCurrentOrders() { return orders; }
}

public class FightingGameController
{
    public string CurrentLevelId;
    [MethodImpl(MethodImplOptions.NoInlining)] public void FinishAsWon() { Console.WriteLine("[game] fight " + CurrentLevelId + " won"); }
    [MethodImpl(MethodImplOptions.NoInlining)] public void FinishAsLost() { Console.WriteLine("[game] fight " + CurrentLevelId + " lost"); }
}

public class UIPrayWindowData
{
    [MethodImpl(MethodImplOptions.NoInlining)] public void OnPrayFinished() { Console.WriteLine("[game] sermon finished"); }
}

public static class GlobalEventsSystem
{
    public static class Event { public enum Type { TriggerDescription, TriggerOther } }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void FireTrigger(Event.Type type, string id) { Console.WriteLine("[game] trigger " + type + " " + id); }
}

namespace GK2.FlowCanvasNodes
{
    public class Flow_StartResurrection
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public void StartResurrection() { Console.WriteLine("[game] resurrection started"); }
    }
}
