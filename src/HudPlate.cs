using System;
using HarmonyLib;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GK2DayPlanner
{
    // HudPlate: the day and the clock on a plate under the likes counter.
    //
    // The plate is a child of the HUD's left-up group but ignores its layout,
    // so the buttons there are never moved. Clicking it opens the week window.
    //
    // One task per object: this class builds the plate, positions it and updates
    // the text; what a click does belongs to the plugin.
    internal sealed class HudPlate
    {
        private HUD _hud;
        /// <summary>
        /// Earliest unscaled time for the next search for the HUD; it throttles FindObjectOfType to
        /// once every two seconds.
        /// </summary>
        private float _nextFind;
        private GameObject _group;
        private TextMeshProUGUI _likes;
        private RectTransform _likesPlate;

        // The top-left plate (upgrades, columns, creation level): while the day
        // plate overlaps it, the day plate is hidden. Compared on world corners.
        private RectTransform _techPanel;

        private GameObject _root;
        private RectTransform _rt;
        private CanvasGroup _cg;
        private TextMeshProUGUI _label;
        private Button _button;
        private float _nextText, _nextLayout;
        private string _text; // last string written
        private bool _logged;

        // Padding around the text.
        private const float PadX = 7f;
        private const float PadY = 3f;
        private const float Gap = 4f;

        // Builds of the plate over the run (logged on a diagnostic layout
        // change, so a rebuild loop shows in the log).
        private int _builds;
        private string _diagKey;

        /// <summary>
        /// Reused buffers for GetWorldCorners, so layout and the overlap test allocate nothing per
        /// frame.
        /// </summary>
        private readonly Vector3[] _a = new Vector3[4];
        private readonly Vector3[] _b = new Vector3[4];

        public void Tick()
        {
            Plugin p = Plugin.Instance;
            if (p == null || !p.HudDayClock.Value)
            {
                // Hidden rather than destroyed, so turning the setting back on needs no rebuild.
                if (_root != null) _root.SetActive(false);
                return;
            }
            if (!Ensure()) return;
            if (!_root.activeSelf)
            {
                _root.SetActive(true);
                _text = null;   // force a fresh read on the same frame it reappears
                _nextLayout = 0;
            }

            float now = Time.unscaledTime;
            if (now >= _nextText)
            {
                _nextText = now + 0.25f;
                UpdateText(p);
            }
            if (now >= _nextLayout)
            {
                _nextLayout = now + 0.5f; // cheap corner reads, never per-frame rects
                Layout();
            }
            // Out of the way while the top-left plate sits under the group.
            _cg.alpha = TechPanelInTheWay() ? 0f : 1f;
            // A hidden plate or a disabled week button must not swallow clicks meant for the HUD
            // beneath.
            _cg.blocksRaycasts = _cg.alpha > 0f && p.HudWeekButton.Value;
        }

        public void Destroy()
        {
            try { if (_root != null) UnityEngine.Object.Destroy(_root); }
            catch { }
            _root = null;
            _hud = null;
        }

        private bool Ensure()
        {
            // Each of the three refs going missing, such as the HUD being destroyed on a scene
            // change, counts as a lost plate and it is rebuilt from scratch.
            if (_root != null && _hud != null && _likesPlate != null) return true;
            // Our plate is destroyed before a rebuild, so an orphan never stays behind in an old
            // group.
            if (_root != null) { UnityEngine.Object.Destroy(_root); _root = null; }
            if (Time.unscaledTime < _nextFind) return false;
            // The delay is set before the search, so a search that fails or throws is retried only
            // after two seconds.
            _nextFind = Time.unscaledTime + 2f;
            try
            {
                _hud = UnityEngine.Object.FindObjectOfType<HUD>();
                if (_hud == null) return false;
                Traverse t = Traverse.Create(_hud);
                // Private HUD fields read by name; a renamed field gives null and is reported
                // below.
                _group = t.Field("leftUpGroup").GetValue<GameObject>();
                _likes = t.Field("happinessLabel").GetValue<TextMeshProUGUI>();
                _techPanel = t.Field("techPointsPanel").GetValue<RectTransform>();
                _likesPlate = PlateOf(_likes);
                // A missing techPointsPanel is allowed: it only disables the overlap hiding.
                if (_group == null || _likes == null || _likesPlate == null)
                {
                    Plugin.LogThrottled("HUD plate: the game's HUD has changed (group " + (_group != null) + ", likes " + (_likes != null) + ")");
                    // Cleared so the next Ensure searches again instead of reporting success.
                    _hud = null;
                    return false;
                }
                Build();
                return true;
            }
            catch (Exception e)
            {
                Plugin.LogThrottled("HUD plate: " + e.Message);
                _hud = null;
                return false;
            }
        }

        // The first of up to three ancestors of the happiness label that carries
        // a background image is the counter's plate. Failing that, the label's
        // parent is the next best.
        private static RectTransform PlateOf(TextMeshProUGUI label)
        {
            if (label == null) return null;
            Transform t = label.transform.parent;
            // Starts at the parent and checks at most three levels: parent, grandparent and
            // great-grandparent.
            for (int i = 0; i < 3 && t != null; i++, t = t.parent)
            {
                Image img = t.GetComponent<Image>();
                // Only an image with a sprite counts; a bare tint image is not the plate.
                if (img != null && img.sprite != null) return t as RectTransform;
            }
            return label.transform.parent as RectTransform;
        }

        private void Build()
        {
            _root = new GameObject("GK2ThoughtfulWeek_HudPlate", typeof(RectTransform));
            _rt = (RectTransform)_root.transform;
            _rt.SetParent(_group.transform, false);
            _rt.SetAsLastSibling(); // drawn over the buttons it shares space with
            // Out of the layout: it must never change how the buttons are laid out.
            LayoutElement le = _root.AddComponent<LayoutElement>();
            le.ignoreLayout = true;
            _cg = _root.AddComponent<CanvasGroup>();
            _rt.anchorMin = new Vector2(0.5f, 0.5f);
            _rt.anchorMax = new Vector2(0.5f, 0.5f);
            _rt.pivot = new Vector2(0.5f, 1f); // grows downward from the counter

            Image bg = UiKit.Img(_rt, "craft_window-craft_plate", preserveAspect: true);
            // Without the game sprite, a dark translucent fill keeps the text readable.
            if (bg.sprite == null) bg.color = new Color(0.12f, 0.11f, 0.14f, 0.85f);

            RectTransform tr = UiKit.Rect("Text", _rt);
            // Only horizontal padding here; the vertical padding is added to the rect height in
            // Layout.
            UiKit.Stretch(tr, PadX, 0f, PadX, 0f);
            _label = tr.gameObject.AddComponent<TextMeshProUGUI>();
            // Font, material and sprite asset copied from the likes counter, so the icon tags in
            // the text render the same way they do there.
            _label.font = _likes.font;
            _label.fontSharedMaterial = _likes.fontSharedMaterial;
            _label.spriteAsset = _likes.spriteAsset;
            _label.fontSize = _likes.fontSize;
            _label.enableAutoSizing = false;
            _label.color = _likes.color;
            _label.alignment = TextAlignmentOptions.Midline;
            _label.enableWordWrapping = false;
            _label.overflowMode = TextOverflowModes.Overflow; // width comes from the anchored rect
            _label.raycastTarget = false;

            _button = _root.AddComponent<Button>();
            _button.transition = Selectable.Transition.None;
            _button.navigation = new Navigation { mode = Navigation.Mode.None };
            // The background is the click target, since the label itself does not take raycasts.
            _button.targetGraphic = bg;
            _button.onClick.AddListener(OnClick);
            // The game's own mouse tooltip rather than a drawn one.
            try
            {
                UIMouseTooltip.AttachCustom(_root, ShowTip);
            }
            catch (Exception ex) { Plugin.LogThrottled("HUD plate tooltip: " + ex.Message); }
            _builds++;
            _text = null;
            // Zeroed so the first Tick after a build fills the text and lays the plate out
            // straight away.
            _nextText = 0; _nextLayout = 0;
            if (!_logged)
            {
                _logged = true;
                Plugin.Log.LogInfo("HUD plate built under the likes counter (" + _likesPlate.name + " in " + _group.name + ")");
            }
        }

        private void OnClick()
        {
            Plugin p = Plugin.Instance;
            // The setting is checked again at click time, since it can change after the plate was
            // built.
            if (p != null && p.HudWeekButton.Value) p.ToggleWeek();
        }

        private void ShowTip()
        {
            Plugin p = Plugin.Instance;
            if (p == null || !p.HudWeekButton.Value || _root == null) return;
            try
            {
                string key = p.ToggleWindowKey.Value.MainKey != KeyCode.None
                    ? " (" + p.ToggleWindowKey.Value + ")" : "";
                UITooltip.ShowSimpleInfo(_root.transform, L10n.T("HudTip") + key, default(Vector2), L10n.T("Title"));
            }
            catch (Exception ex) { Plugin.LogThrottled("HUD plate tooltip: " + ex.Message); }
        }

        private void UpdateText(Plugin p)
        {
            string id = Week.TodayId();
            // With no current day the prefix is a single space, so the plate never collapses to
            // zero width.
            string prefix = (id != null ? Week.DayIcon(id) : "") + " " + (id != null ? Week.SinName(id) : "");
            string clock;
            // The clock is left out when it can't be read; the day alone still shows.
            if (Clock.Read(out clock, out _, out _)) prefix = prefix + "  " + clock;
            // Unchanged text is not written again, which avoids a TextMeshPro rebuild every
            // quarter second.
            if (prefix == _text) return;
            _text = prefix;
            _label.text = prefix;
            _nextLayout = 0; // re-read the width as soon as the text changed
        }

        // Centred under the likes counter, its own height (capped at 1.6 text
        // lines).
        private void Layout()
        {
            RectTransform parent = _rt.parent as RectTransform;
            if (parent == null || _likes == null) return;
            _likes.rectTransform.GetWorldCorners(_a);
            // Corners come in the order 0 left bottom, 1 left top, 3 right bottom, taken into the
            // parent's space where the plate's position lives.
            Vector3 lb = parent.InverseTransformPoint(_a[0]), lt = parent.InverseTransformPoint(_a[1]),
                    rb = parent.InverseTransformPoint(_a[3]);
            float cx = (lb.x + rb.x) * 0.5f;
            try
            {
                // Exact horizontal centre of the digits rather than of the rect.
                Bounds tb = _likes.textBounds;
                // Bounds narrower than one unit, as with empty text, keep the rect's centre.
                if (tb.size.x > 1f) cx = parent.InverseTransformPoint(_likes.transform.TransformPoint(tb.center)).x;
            }
            catch { }
            // The 8 unit floor keeps an empty label from giving a zero-height plate.
            float th = Mathf.Max(_label.preferredHeight, 8f);
            // Counter height clamped between one and 1.6 text lines, plus padding. Text 20 high
            // and counter 40 high gives min(40, 32) = 32, plus 6 makes 38.
            float h = Mathf.Max(th, Mathf.Min(lt.y - lb.y, th * 1.6f)) + PadY * 2;
            float w = _label.preferredWidth + PadX * 2;
            // Never narrower than it is tall, so a short text still gives a square plate, not a
            // sliver.
            _rt.sizeDelta = new Vector2(Mathf.Max(w, h), h);
            _rt.localScale = Vector3.one;
            // The top edge sits Gap units below the counter's bottom, since the pivot is at the
            // top.
            _rt.localPosition = new Vector3(cx, lb.y - Gap, 0f);
            if (Diag.On) DiagLayout();
        }

        // One line per distinct layout inputs, so the log shows the plate tracking
        // a screen size change (and a rebuild, _builds in the key).
        private void DiagLayout()
        {
            try
            {
                string key = _builds + "|" + Screen.width + "x" + Screen.height;
                if (key == _diagKey) return;
                // A change in the build count in front of the "|" means a rebuild; otherwise only
                // the screen size moved.
                bool build = _diagKey == null || !_diagKey.StartsWith(_builds + "|");
                _diagKey = key;
                Diag.Log("HUD plate " + (build ? "built" : "re-laid out after a screen size change")
                    + " at screen " + Screen.width + "x" + Screen.height
                    + ": likes counter rect " + Diag.DescribeRect(ScreenRect(_likes.rectTransform))
                    + " (px), plate rect " + Diag.DescribeRect(ScreenRect(_rt)) + " (px), plate size " + _rt.sizeDelta
                    + " (UI units), text " + System.Math.Round(_label.preferredWidth, 1) + "x"
                    + System.Math.Round(_label.preferredHeight, 1) + " at font size " + _label.fontSize
                    + ", likes font " + _likes.fontSize
                    + ", canvas scale " + ((_rt.GetComponentInParent<Canvas>() != null) ? _rt.GetComponentInParent<Canvas>().rootCanvas.scaleFactor : 0f));
            }
            catch { }
        }

        // The screen-pixel rect a rect-transform occupies on its own (root)
        // canvas, for the log only.
        private Rect ScreenRect(RectTransform rt)
        {
            rt.GetWorldCorners(_a);
            Canvas c = rt.GetComponentInParent<Canvas>();
            c = c != null ? c.rootCanvas : null;
            // Overlay canvases map with a null camera; the others need their world camera.
            Camera cam = c != null && c.renderMode != RenderMode.ScreenSpaceOverlay ? c.worldCamera : null;
            Vector2 p0 = RectTransformUtility.WorldToScreenPoint(cam, _a[0]),
                    p2 = RectTransformUtility.WorldToScreenPoint(cam, _a[2]);
            return Rect.MinMaxRect(Mathf.Min(p0.x, p2.x), Mathf.Min(p0.y, p2.y), Mathf.Max(p0.x, p2.x), Mathf.Max(p0.y, p2.y));
        }

        // True when the plate overlaps the active top-left plate.
        private bool TechPanelInTheWay()
        {
            if (_techPanel == null || !_techPanel.gameObject.activeInHierarchy) return false;
            _techPanel.GetWorldCorners(_a);
            _rt.GetWorldCorners(_b);
            // Axis-aligned overlap test with strict bounds, so plates that only touch at an edge
            // do not count as overlapping.
            return _a[0].x < _b[2].x && _b[0].x < _a[2].x && _a[0].y < _b[2].y && _b[0].y < _a[2].y;
        }
    }
}
