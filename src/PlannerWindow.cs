/*
 * Builds and runs the planner's week window under a given UI layer. The constructor lays out a
 * hidden frame with a title, a clock, a footer and an empty content area, and Build fills that
 * area with today's plan, the days ahead and the town orders. Open and Close pair GamePause and
 * the plugin's InputLock acquire and release, and both return early when nothing would change, so
 * each acquire meets exactly one release. Tick, called every frame, applies the window scale,
 * rebuilds when the absolute day changes and refreshes the clock and footer twice a second, while
 * TickGamepad scrolls. Rows stack down by the running _y offset that Line advances, and the final
 * _y sets how far the content can scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GK2DayPlanner
{
    // PlannerWindow: the week window.
    //
    // Today, the days ahead and the town orders, in the mod's language. While it
    // is open the game is paused (when the setting says so) and the gamepad is
    // the window's; closing gives both back.
    internal sealed class PlannerWindow
    {
        /// <summary>
        /// The visible content height is Height - Top - Bottom = 470 - 62 - 34 = 374; Top and
        /// Bottom keep room for the title and the footer.
        /// </summary>
        private const float Width = 600f, Height = 470f, Margin = 18f, Top = 62f, Bottom = 34f;
        private static readonly Color Ink = new Color(0.93f, 0.89f, 0.8f, 1f);
        private static readonly Color Dim = new Color(0.72f, 0.68f, 0.6f, 1f);
        private static readonly Color Head = new Color(0.98f, 0.8f, 0.45f, 1f);

        private readonly RectTransform _rt, _view, _content;
        private readonly TextMeshProUGUI _title, _clock, _footer;
        private readonly Image _clockIcon;
        /// <summary>
        /// _nextClock is the unscaled time before which the clock is not refreshed; Build resets it
        /// to 0.
        /// </summary>
        private float _contentHeight, _scroll, _nextClock;
        /// <summary>
        /// int.MinValue until the first Build, so no real day can match it.
        /// </summary>
        private int _builtDay = int.MinValue;

        public PlannerWindow(RectTransform layer)
        {
            _rt = UiKit.Rect("GK2ThoughtfulWeek_Window", layer);
            _rt.sizeDelta = new Vector2(Width, Height);
            Image bg = UiKit.Img(_rt, "craft_window-window_bg");
            // Without the game sprite, a dark translucent fill keeps the text readable.
            if (bg.sprite == null) bg.color = new Color(0.12f, 0.11f, 0.14f, 0.95f);

            _title = UiKit.Text(_rt, Str.Title, 26f, Head);
            Place(_title.rectTransform, Margin, 12f, Margin);
            RectTransform icon = UiKit.Rect("ClockIcon", _rt);
            icon.anchorMin = icon.anchorMax = icon.pivot = new Vector2(1f, 1f);
            icon.sizeDelta = new Vector2(18f, 18f);
            icon.anchoredPosition = new Vector2(-Margin, -18f);
            _clockIcon = icon.gameObject.AddComponent<Image>();
            _clock = UiKit.Text(_rt, "", 16f, Dim);
            _clock.alignment = TextAlignmentOptions.Right;
            // A right inset of Margin + 24 leaves room for the 18-pixel clock icon at the right
            // edge.
            Place(_clock.rectTransform, Margin, 18f, Margin + 24f);

            _view = UiKit.Rect("View", _rt);
            UiKit.Stretch(_view, Margin, Top, Margin, Bottom);
            _content = UiKit.Rect("Content", _view);
            UiKit.Stretch(_content, 0f, 0f, 0f, 0f);

            _footer = UiKit.Text(_rt, "", 15f, Dim);
            _footer.rectTransform.anchorMin = Vector2.zero;
            _footer.rectTransform.anchorMax = new Vector2(1f, 0f);
            _footer.rectTransform.pivot = Vector2.zero;
            _footer.rectTransform.offsetMin = new Vector2(Margin, 8f);
            // The footer's height is the preferred height of its empty text at construction time.
            _footer.rectTransform.offsetMax = new Vector2(-Margin, 8f + _footer.preferredHeight);

            // Hidden until Open.
            _rt.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses activeSelf, so the window counts as open even while its parent layer is hidden.
        /// </summary>
        public bool IsOpen { get { return _rt != null && _rt.gameObject.activeSelf; } }

        public void Open()
        {
            // Returning early keeps each GamePause and InputLock acquire matched by one release.
            if (IsOpen) return;
            _scroll = 0f;
            // Build runs before the object is shown, so the first frame it is visible already has
            // content.
            Build();
            _rt.gameObject.SetActive(true);
            GamePause.Acquire();
            // Without a plugin instance no input lock is taken, and Close makes the same check
            // before releasing.
            if (Plugin.Instance != null) Plugin.Instance.InputLock.Acquire();
            Diag.Log("week window opened");
        }

        public void Close()
        {
            if (!IsOpen) return;
            _rt.gameObject.SetActive(false);
            GamePause.Release();
            if (Plugin.Instance != null) Plugin.Instance.InputLock.Release();
            Diag.Log("week window closed");
        }

        public void Toggle()
        {
            if (IsOpen) Close(); else Open();
        }

        public void Destroy()
        {
            // Closing first releases the pause and the input lock; errors while destroying are
            // ignored.
            Close();
            try { if (_rt != null) UnityEngine.Object.Destroy(_rt.gameObject); } catch { }
        }

        public void Tick()
        {
            if (!IsOpen) return;
            Plugin p = Plugin.Instance;
            // Scale is 1 when there is no plugin.
            float scale = p != null ? p.WindowScale.Value : 1f;
            _rt.localScale = new Vector3(scale, scale, 1f);
            // A new day while the window is open shows the new day.
            if (Orders.AbsDay() != _builtDay) Build();
            // Refreshes at most every 0.5 s of unscaled time, which keeps moving while the game is
            // paused.
            if (Time.unscaledTime < _nextClock) return;
            _nextClock = Time.unscaledTime + 0.5f;
            string time, left;
            bool day;
            // When the clock cannot be read, the text is cleared and the icon stays as it was.
            if (Clock.Read(out time, out day, out left))
            {
                _clock.text = time + "   " + L10n.F(day ? "UntilNight" : "UntilDay", left);
                _clockIcon.sprite = Clock.NextIcon(day);
            }
            else _clock.text = "";
            // The close hint shows only when the pad is active and a pad binding for the window is
            // set.
            _footer.text = Pad.Active && p != null && !p.PadWindow.IsNone
                ? Pad.Glyphs(p.PadWindow) + " " + Str.PadClose : "";
        }

        // The stick, the d-pad or the arrows move through the window.
        public void TickGamepad()
        {
            if (!IsOpen || !Pad.Active) return;
            int dx, dy;
            Pad.Nav(out dx, out dy);
            // Each unit of dy moves the content by 40 pixels.
            if (dy != 0) ScrollTo(_scroll + dy * 40f);
        }

        private void ScrollTo(float y)
        {
            // With 500 pixels of content, max is 500 - 374 = 126; content shorter than the view
            // gives 0, so nothing scrolls.
            float max = Mathf.Max(0f, _contentHeight - (Height - Top - Bottom));
            _scroll = Mathf.Clamp(y, 0f, max);
            _content.anchoredPosition = new Vector2(0f, _scroll);
        }

        // ---------- content ----------

        private float _y;

        private void Build()
        {
            _builtDay = Orders.AbsDay();
            // A zero makes the next Tick refresh the clock at once.
            _nextClock = 0f;
            // Every row from the previous build is destroyed before new ones are placed from _y =
            // 0.
            for (int i = _content.childCount - 1; i >= 0; i--) UnityEngine.Object.Destroy(_content.GetChild(i).gameObject);
            _y = 0f;
            _title.text = Str.Title;

            List<DayPlan> plan = Week.Plan();
            DayPlan today = plan.FirstOrDefault(d => d.IsToday);
            Section(Str.SecToday);
            BuildToday(today);
            Section(Str.SecAhead);
            foreach (DayPlan d in plan)
            {
                if (d.IsToday) continue;
                // InDays 1 reads as tomorrow; any other count uses the n-days text.
                string when = d.InDays == 1 ? Str.Tomorrow : Str.InDays(d.InDays);
                string line = when + "  " + Week.DayIcon(d.DayId) + " " + d.Sin;
                // The activity is shown only when the day is known and has one.
                if (d.Known && !string.IsNullOrEmpty(d.Activity)) line += ": " + d.Activity;
                // Extras are shown in their short form, comma-separated in brackets.
                if (d.Extras.Count > 0) line += " (" + string.Join(", ", d.Extras.Select(x => x.Short).ToArray()) + ")";
                Line(line, 17f, Ink);
            }
            Section(Str.SecOrders);
            BuildOrders();
            _contentHeight = _y;
            // The old scroll is clamped again against the new content height.
            ScrollTo(_scroll);
        }

        private void BuildToday(DayPlan today)
        {
            // A missing today gives a single nothing-today line.
            if (today == null) { Line(Str.NothingToday, 17f, Dim); return; }
            Line(Week.DayIcon(today.DayId) + " " + today.Sin, 20f, Ink);
            bool any = false;
            if (today.Known && !string.IsNullOrEmpty(today.Activity))
            {
                any = true;
                Line(today.Activity, 17f, Ink);
                if (!string.IsNullOrEmpty(today.Detail)) Line(today.Detail, 15f, Dim);
            }
            // What another mod opens every day is there today as well.
            foreach (DayPlan d in Week.EveryDayActivities())
            {
                if (d.IsToday) continue;
                any = true;
                Line(d.Activity + " (" + Str.EveryDay + ")", 17f, Ink);
            }
            foreach (DayExtra x in today.Extras)
            {
                // The tears extra is skipped here because TearsLine adds it after the other
                // extras.
                if (x.Key == Week.TearsKey) continue;
                any = true;
                Line(x.Text, 17f, Ink);
                if (!string.IsNullOrEmpty(x.Detail)) Line(x.Detail, 15f, Dim);
            }
            string tears = Week.TearsLine(today);
            if (tears != null) { any = true; Line(tears, 17f, Ink); }
            // Nothing-today appears only when no activity, extra or tears line was added.
            if (!any) Line(Str.NothingToday, 17f, Dim);
        }

        private void BuildOrders()
        {
            List<OrderInfo> orders = Orders.Current();
            if (orders.Count == 0) Line(Str.NoOrders, 17f, Dim);
            bool shopping = ShoppingBridge.Available;
            foreach (OrderInfo o in orders)
            {
                // Finished comes first, then waiting for count, then delivered and not urgent,
                // which shows the count; otherwise there is no note.
                string note = o.Finished ? Str.OrderReady
                    : o.WaitingForCount ? Str.OrderOnPallets
                    : o.Delivered > 0 && !o.Urgent ? Str.OrderCounted(o.Delivered) : null;
                // The vendor id is shown when there is no name, and progress is capped at the
                // need, so 12 of 10 shows 10/10.
                string text = (o.VendorName ?? o.VendorId) + "\n" + GameApi.IconTag(o.ItemId) + " " + GameApi.ItemName(o.ItemId, false)
                    + "  " + Mathf.Min(o.Progress, o.Need) + "/" + o.Need
                    + (o.Urgent ? " · " + Str.OrderUrgent : "") + (note != null ? " · " + note : "")
                    + (o.Reward > 0 ? "  +" + o.Reward : "");
                // The 44-pixel indent makes room for the portrait; the 40-pixel right inset for
                // the button exists only when the list is available and the order is not finished.
                TextMeshProUGUI row = Line(text, 17f, Ink, 44f, shopping && !o.Finished ? 40f : 0f);
                RectTransform portrait = UiKit.Rect("Portrait", row.rectTransform);
                portrait.anchorMin = portrait.anchorMax = portrait.pivot = new Vector2(0f, 1f);
                portrait.sizeDelta = new Vector2(38f, 38f);
                // At -44 within a row indented by 44, the portrait sits at the content's left
                // edge.
                portrait.anchoredPosition = new Vector2(-44f, 0f);
                portrait.gameObject.AddComponent<Image>().sprite = o.Portrait;
                if (shopping && !o.Finished) ShoppingButton(row.rectTransform, o);
            }
            Line(Str.OrdersHint, 15f, Dim);
        }

        // Puts the order's item on the Shopping List mod's list; shows a tick once it is there.
        private void ShoppingButton(RectTransform row, OrderInfo o)
        {
            Button b = UiKit.Button(row, "ShoppingList");
            var rt = (RectTransform)b.transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(1f, 1f);
            rt.sizeDelta = new Vector2(32f, 32f);
            // At +40 from the row's right edge, the button fills the row's 40-pixel right inset.
            rt.anchoredPosition = new Vector2(40f, 0f);
            TextMeshProUGUI mark = UiKit.Text(rt, ShoppingBridge.Has(o.VendorId, o.ItemId) ? "✓" : "+", 20f, Ink);
            mark.alignment = TextAlignmentOptions.Center;
            // Copied into locals for the click listener.
            string vendor = o.VendorId, item = o.ItemId;
            b.onClick.AddListener(delegate
            {
                if (ShoppingBridge.AddOrder(vendor, item)) Plugin.Log.LogInfo("Shopping List: added " + item + " for " + vendor);
                // The mark is updated from Has after each click, whether or not the add succeeded.
                mark.text = ShoppingBridge.Has(vendor, item) ? "✓" : "+";
            });
        }

        private void Section(string title)
        {
            // An 8-pixel gap comes before every section except the first.
            if (_y > 0f) _y += 8f;
            Line(title, 19f, Head);
        }

        private TextMeshProUGUI Line(string text, float size, Color color, float indent = 0f, float right = 0f)
        {
            TextMeshProUGUI t = UiKit.Text(_content, text, size, color);
            Place(t.rectTransform, indent, _y, right);
            // _y moves down by the row's height plus 3 pixels.
            _y += t.rectTransform.sizeDelta.y + 3f;
            return t;
        }

        // Along the top of the parent, at a distance from its top edge.
        private static void Place(RectTransform rt, float left, float top, float right)
        {
            // Sets only the horizontal insets and the top offset; the vertical offsets stay as
            // they were.
            rt.offsetMin = new Vector2(left, rt.offsetMin.y);
            rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -top);
        }
    }
}
