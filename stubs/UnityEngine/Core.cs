// Stand-in for Unity's UnityEngine core, for building and running the plugin outside the game.
// Plain: no renderer. It keeps the object hierarchy, runs Awake when a component is added and
// OnDestroy when it is destroyed (a destroyed object then compares equal to null), and lets the
// host set the clock, the keys and the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Every object lives in Live until destroyed. Destroy marks the object and removes it from
    /// Live at once, whereas Unity defers destruction to the end of the frame.
    /// </summary>
    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        internal bool destroyed;
        public string name { get; set; }

        protected Object() { Live.Add(this); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object u ? this == u : base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o)
        {
            if (o == null) return;
            if (o is GameObject go) go.DestroyAll();
            else if (o is Component c) c.Kill();
            else { o.destroyed = true; Live.Remove(o); }
        }

        /// <summary>
        /// Does nothing here, since this stub has no scene loading.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Live.ToArray())
                if (o is T t && !o.destroyed && (!(o is Component c) || c.gameObject.activeInHierarchy)) return t;
            return null;
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.Live.OfType<T>().Where(o => !o.destroyed).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _active = true;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            // The name is copied once, so renaming the GameObject later leaves its components'
            // names unchanged. In Unity a component's name is always its GameObject's.
            c.name = name;
            _components.Add(c);
        }

        /// <summary>
        /// Awake runs here even when the GameObject is inactive, where Unity waits until it is
        /// activated. OnEnable and Start are never called.
        /// </summary>
        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            // Unity runs Awake as the component is added.
            MethodInfo awake = FindMethod(t, "Awake");
            if (awake != null) awake.Invoke(c, null);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in _components) if (c is T t && !c.destroyed) return t;
            return null;
        }

        /// <summary>
        /// Only sets the flag. No OnEnable or OnDisable runs, unlike in Unity.
        /// </summary>
        public void SetActive(bool value) { _active = value; }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy
        {
            get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(!destroyed); } }

        internal void DestroyAll()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.DestroyAll();
            foreach (Component c in _components.ToArray()) c.Kill();
            if (transform.parent != null) transform.SetParent(null, false);
            destroyed = true;
            Live.Remove(this);
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        internal void Kill()
        {
            if (destroyed) return;
            MethodInfo m = GameObject.FindMethod(GetType(), "OnDestroy");
            if (m != null) m.Invoke(this, null);
            destroyed = true;
            Live.Remove(this);
        }
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localScale = Vector3.one;
        private Vector3 _localPosition;

        public virtual Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int i) { return Children[i]; }

        /// <summary>
        /// worldPositionStays is ignored and the local position is kept, so the world position
        /// moves. Unity does that only when the flag is false.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parent != null) parent.Children.Remove(this);
            parent = p;
            if (p != null) p.Children.Add(this);
        }
        public void SetAsLastSibling()
        {
            if (parent == null) return;
            parent.Children.Remove(this);
            parent.Children.Add(this);
        }

        /// <summary>
        /// Applies only position and scale, while Unity's TransformPoint also applies rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            return parent != null ? parent.TransformPoint(local) : local;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (parent != null ? parent.InverseTransformPoint(p) : p) - localPosition;
            return new Vector3(q.x / localScale.x, q.y / localScale.y, localScale.z == 0 ? 0 : q.z / localScale.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100f, 100f);

        private Rect ParentRect { get { RectTransform p = parent as RectTransform; return p != null ? p.rect : new Rect(0, 0, Screen.width, Screen.height); } }

        // The point of the parent's rect the anchors name, in the parent's space.
        private Vector2 AnchorPoint
        {
            get
            {
                Rect r = ParentRect;
                Vector2 a = (anchorMin + anchorMax) * 0.5f;
                return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
            }
        }

        public Rect rect
        {
            get
            {
                Rect r = ParentRect;
                Vector2 size = sizeDelta + new Vector2((anchorMax.x - anchorMin.x) * r.width, (anchorMax.y - anchorMin.y) * r.height);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { Vector2 max = offsetMax; sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(sizeDelta, pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 min = offsetMin; sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(sizeDelta, pivot); }
        }

        public override Vector3 localPosition
        {
            get { return (Vector3)(AnchorPoint + anchoredPosition); }
            set { anchoredPosition = (Vector2)value - AnchorPoint; }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 p) { return cam != null ? (Vector2)cam.WorldToScreenPoint(p) : (Vector2)p; }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main;
        /// <summary>
        /// Returns the point unchanged, with no projection, unlike Unity.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public bool pixelPerfect;
        public float referencePixelsPerUnit = 100f;
        public float scaleFactor = 1f;
        public Camera worldCamera;
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.gameObject.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    // Set by the host each frame.
    public static class Time
    {
        public static float unscaledTime, realtimeSinceStartup, timeScale = 1f;
        public static int frameCount;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        /// <summary>
        /// Never raised by this stub.
        /// </summary>
        public static event Action quitting;
    }

    // The keys are set by the host: Down for this frame, Held while held.
    public static class Input
    {
        public static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>(), Held = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode k) { return Down.Contains(k); }
        public static bool GetKey(KeyCode k) { return Held.Contains(k) || Down.Contains(k); }
    }

    /// <summary>
    /// Holds only some of Unity's keys, at Unity's numbers. Parsing any other key name, as
    /// KeyboardShortcut.Deserialize does, throws.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly bool _valid;
        public Scene(bool valid) { _valid = valid; }
        public bool IsValid() { return _valid; }
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject;
    }
}
