// Stand-in for the game GK2's input (LazyInput, GameKey) and for Rewired's keyboard maps.
// The host says which pad actions are down and held; LazyInput.Update hands them to the game
// each frame, as the real one does from the controller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// The host fills PadDown and PadHeld. Each LazyInput.Update rebuilds the frame's pressed and held
/// lists from them and keeps a key out of pressed while WaitForRelease holds it. That hold is
/// dropped once the key is neither down nor held.
/// </summary>
public class Enumeration
{
    public string Name { get; private set; }
    protected Enumeration(string name) { Name = name; }
    public override string ToString() { return Name; }

    public static T GetByStaticFieldName<T>(string name) where T : Enumeration
    {
        FieldInfo f = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Static);
        return f != null ? f.GetValue(null) as T : null;
    }
}

public sealed class GameKey : Enumeration
{
    private GameKey(string name) : base(name) { }
    public static readonly GameKey None = new GameKey("None"),
        Left = new GameKey("Left"), Right = new GameKey("Right"), Up = new GameKey("Up"), Down = new GameKey("Down"),
        DpadLeft = new GameKey("DpadLeft"), DpadRight = new GameKey("DpadRight"), DpadUp = new GameKey("DpadUp"), DpadDown = new GameKey("DpadDown"),
        LeftTrigger = new GameKey("LeftTrigger"), RightTrigger = new GameKey("RightTrigger"),
        RightBumper = new GameKey("RightBumper"),
        LeftStick = new GameKey("LeftStick"), RightStick = new GameKey("RightStick"), Interact = new GameKey("Interact");
}

public enum GameKeyIconType { Default }

public static class ControllerIconLibrary
{
    public static string GetIconId(GameKey key, GameKeyIconType type, bool showMultiKeyCombinations) { return "[" + key.Name + "]"; }
}

namespace LazyBearTechnology
{
    public class KeyBinding { public KeyCode keyCode; public KeyCode[] additionalKeyCodes; }
    public class GameBindings { public List<KeyBinding> keyBindings = new List<KeyBinding>(); }

    public class LazyInput
    {
        private static LazyInput instance = new LazyInput();
        private List<GameKey> pressedKeys = new List<GameKey>();
        private List<GameKey> holdedKeys = new List<GameKey>();
        private Vector2 direction;
        private readonly HashSet<GameKey> waitRelease = new HashSet<GameKey>();

        // Set by the host: what the pad does this frame.
        public static readonly List<GameKey> PadDown = new List<GameKey>(), PadHeld = new List<GameKey>();
        public static Vector2 PadDirection;
        public static bool IsGamepadActive;
        public static bool InputActive = true;
        public static GameBindings GameBindings = new GameBindings();

        public static LazyInput Instance { get { return instance; } }
        public static bool IsInputActive() { return InputActive; }

        // Reads the controller into the frame's pressed and held keys.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            pressedKeys.Clear(); holdedKeys.Clear();
            waitRelease.RemoveWhere(k => !PadHeld.Contains(k) && !PadDown.Contains(k));
            pressedKeys.AddRange(PadDown.Where(k => !waitRelease.Contains(k)));
            holdedKeys.AddRange(PadHeld.Concat(PadDown).Distinct());
            direction = PadDirection;
        }

        public static bool GetKeyDown(GameKey key) { return instance.pressedKeys.Contains(key); }
        public static bool GetKey(GameKey key) { return instance.holdedKeys.Contains(key); }
        public static Vector2 GetDirection() { return instance.direction; }
        public static void ClearKeyDown(GameKey key) { instance.pressedKeys.Remove(key); }
        public static void ClearKey(GameKey key) { instance.holdedKeys.Remove(key); }
        public static void WaitForRelease(GameKey key) { instance.waitRelease.Add(key); }
    }
}

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick }
    public class ActionElementMap { public KeyCode keyCode; }
    public class ControllerMap { public List<ActionElementMap> AllMaps = new List<ActionElementMap>(); }

    public class MapHelper
    {
        public readonly Dictionary<ControllerType, List<ControllerMap>> maps = new Dictionary<ControllerType, List<ControllerMap>>();
        public IEnumerable<ControllerMap> GetAllMaps(ControllerType type)
        {
            List<ControllerMap> l; return maps.TryGetValue(type, out l) ? l : new List<ControllerMap>();
        }
    }

    public class ControllerHelper { public MapHelper maps = new MapHelper(); }
    public class Player { public ControllerHelper controllers = new ControllerHelper(); }
    public class PlayerHelper { public List<Player> AllPlayers = new List<Player>(); }

    public static class ReInput
    {
        public static bool isReady;
        public static PlayerHelper players = new PlayerHelper();
    }
}
