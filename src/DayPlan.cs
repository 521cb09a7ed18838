using System.Collections.Generic;

namespace GK2DayPlanner
{
    // One day of the week as the planner shows it: its sin, its activity and
    // whether the player knows of it yet, and where it stands from today.
    internal sealed class DayPlan
    {
        public string DayId;
        public int Number;
        public string Sin;
        public string Activity;
        public string Detail;
        public bool Known;
        public bool EveryDay;       // another mod opens the activity every day
        public bool IsToday;
        public int InDays;          // 0 today, 1 tomorrow, -1 unknown
        public readonly List<DayExtra> Extras = new List<DayExtra>();
    }

    // A smaller event on a day, beside the day's activity.
    internal sealed class DayExtra
    {
        public string Key;
        public string Text;
        public string Short;
        public string Detail;
    }
}
