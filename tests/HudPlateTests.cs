/*
 * Checks the HUD plate the plugin adds. Its text shows the day key, the day name and the clock,
 * and its tooltip names the F3 key. When the TechPoints plate overlaps it, the plate turns fully
 * transparent and stops taking clicks.
 */
using System.Linq;
using GK2ThoughtfulWeek.Example;
using UnityEngine;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class HudPlateTests : PluginTest
    {
        [Fact]
        public void The_plate_shows_the_day_and_the_clock_and_its_tooltip_names_the_key()
        {
            LoadQuiet();
            Assert.Equal("(day_pride) Pride  08:00", GameHost.HudPlateText());
            // 17.5 hours shows as 17:30 once the host has run half a second.
            Host.SetHour(17.5f);
            Host.Run(0.5f);
            Assert.Equal("(day_pride) Pride  17:30", GameHost.HudPlateText());
            GameObject plate = GameHost.Find("GK2ThoughtfulWeek_HudPlate");
            // UIMouseTooltip.Custom holds one callback per object; calling the plate's callback
            // puts its text into UITooltip.Shown.
            UIMouseTooltip.Custom[plate]();
            Assert.Equal("The week: Click: open the week (F3)", UITooltip.Shown);
        }

        [Fact]
        public void The_plate_steps_aside_while_the_top_left_plate_overlaps_it()
        {
            LoadQuiet();
            CanvasGroup group = GameHost.Find("GK2ThoughtfulWeek_HudPlate").GetComponent<CanvasGroup>();
            Assert.Equal(1f, group.alpha);
            // FindObjectsOfTypeAll also returns inactive objects, so TechPoints is found before it
            // is switched on.
            GameObject tech = Resources.FindObjectsOfTypeAll<GameObject>().First(g => g.name == "TechPoints");
            tech.SetActive(true);                           // centred where the plate hangs
            ((RectTransform)tech.transform).sizeDelta = new Vector2(400f, 400f);
            // One frame is enough for the plate to react to the overlap: alpha 0 hides it, and
            // blocksRaycasts false lets clicks pass through.
            Host.Frame();
            Assert.Equal(0f, group.alpha);
            Assert.False(group.blocksRaycasts);
        }
    }
}
