// Stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro): plain components that hold
// what the plugin sets; a Button's onClick can be invoked; text sizes are a rough estimate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> _listeners = new List<Action>();
        public void AddListener(Action a) { _listeners.Add(a); }
        public void Invoke() { foreach (Action a in _listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint }
        /// <summary>
        /// Transition and navigation start as None in this stub, unlike Unity, where a new
        /// Selectable starts with a ColorTint transition and Automatic navigation.
        /// </summary>
        public Transition transition;
        public Navigation navigation;
        public Graphic targetGraphic;
    }

    public struct Navigation
    {
        public enum Mode { None, Automatic }
        public Mode mode;
    }

    public class Button : Selectable
    {
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public sealed class LayoutElement : MonoBehaviour { public bool ignoreLayout; }
    public sealed class GraphicRaycaster : MonoBehaviour { }
    public sealed class InputField : MonoBehaviour { public bool isFocused; }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Top, Left, Right, Midline, Center }
    public enum TextOverflowModes { Overflow, Ellipsis }
    public class TMP_FontAsset : UnityEngine.Object { }
    public class TMP_SpriteAsset : UnityEngine.Object { }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public TMP_SpriteAsset spriteAsset;
        public float fontSize = 36f;
        public bool enableAutoSizing, enableWordWrapping = true;
        public TextAlignmentOptions alignment;
        public TextOverflowModes overflowMode;

        // A rough size: half the font size a character, 1.2 font sizes a line; tags count nothing.
        private string Plain { get { return System.Text.RegularExpressions.Regex.Replace(text ?? "", "<[^>]*>", "#"); } }
        /// <summary>
        /// Tags are replaced by one "#" each, so a tag counts as one character in the width and
        /// adds no lines to the height, unlike TextMeshPro, which measures the laid-out glyphs.
        /// </summary>
        public float preferredWidth
        {
            get { float w = 0; foreach (string l in Plain.Split('\n')) w = Mathf.Max(w, l.Length * fontSize * 0.5f); return w; }
        }
        public float preferredHeight { get { return Plain.Split('\n').Length * fontSize * 1.2f; } }
        public Bounds textBounds { get { return new Bounds(Vector3.zero, new Vector3(preferredWidth, preferredHeight, 0)); } }
    }

    public sealed class TMP_InputField : MonoBehaviour { public bool isFocused; }
}
