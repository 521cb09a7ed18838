using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GK2DayPlanner
{
    // UiKit: the few UI pieces the HUD plate and the week window are built from.
    //
    // Sprites are looked up in the game's atlases once and kept until Reset,
    // which the plugin calls when it builds a fresh overlay.
    internal static class UiKit
    {
        private static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

        // Forgets what was cached for an overlay that is gone.
        public static void Reset()
        {
            Sprites.Clear();
        }

        public static RectTransform Rect(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent, false);
            return rt;
        }

        // Fills the parent, inset by the given margins.
        public static void Stretch(RectTransform rt, float left, float top, float right, float bottom)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = new Vector2(left, bottom);
            rt.offsetMax = new Vector2(-right, -top);
        }

        // An image filling the parent, with the game's sprite of that id (none when the
        // atlases don't have it, and the caller picks a colour instead).
        public static Image Img(RectTransform parent, string spriteId, bool preserveAspect = false)
        {
            RectTransform rt = Rect("Image", parent);
            Stretch(rt, 0f, 0f, 0f, 0f);
            Image img = rt.gameObject.AddComponent<Image>();
            img.sprite = Sprite(spriteId);
            img.preserveAspect = preserveAspect;
            return img;
        }

        private static Sprite Sprite(string spriteId)
        {
            if (spriteId == null) return null;
            Sprite s;
            // A cached sprite whose Unity object is gone compares equal to null and is looked up again.
            if (Sprites.TryGetValue(spriteId, out s) && s != null) return s;
            s = GameApi.Sprite(spriteId);
            if (s != null) Sprites[spriteId] = s;
            return s;
        }

        // A line of text at the top of the parent, as tall as the text.
        public static TextMeshProUGUI Text(RectTransform parent, string text, float size, Color color)
        {
            RectTransform rt = Rect("Text", parent);
            rt.anchorMin = new Vector2(0f, 1f);
            rt.anchorMax = new Vector2(1f, 1f);
            rt.pivot = new Vector2(0f, 1f);
            TextMeshProUGUI label = rt.gameObject.AddComponent<TextMeshProUGUI>();
            label.fontSize = size;
            label.color = color;
            label.alignment = TextAlignmentOptions.TopLeft;
            label.raycastTarget = false;
            label.text = text;
            rt.sizeDelta = new Vector2(0f, label.preferredHeight);
            return label;
        }

        public static Button Button(RectTransform parent, string name)
        {
            RectTransform rt = Rect(name, parent);
            Image bg = rt.gameObject.AddComponent<Image>();
            bg.color = new Color(0.3f, 0.27f, 0.22f, 0.9f);
            Button b = rt.gameObject.AddComponent<Button>();
            b.targetGraphic = bg;
            b.navigation = new Navigation { mode = Navigation.Mode.None };
            return b;
        }
    }
}
