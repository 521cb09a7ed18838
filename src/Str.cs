/*
 * Supplies the planner panel's display text as read-only properties and two formatters. Each value
 * is looked up again on every read rather than stored.
 */
namespace GK2DayPlanner
{
    /// <summary>The panel's strings, looked up in this mod's translations; the orders heading prefers the game's own label.</summary>
    internal static class Str
    {
        public static string Title { get { return L10n.T("Title"); } }
        public static string SecToday { get { return L10n.T("SecToday"); } }
        public static string SecAhead { get { return L10n.T("SecAhead"); } }
        /// <summary>
        /// The game's own label wins, and the mod's translation is used only when GameApi.L returns
        /// null, not when it returns an empty string.
        /// </summary>
        public static string SecOrders { get { return GameApi.L("ui_orders") ?? L10n.T("SecOrders"); } }
        public static string NothingToday { get { return L10n.T("NothingToday"); } }
        public static string Tomorrow { get { return L10n.T("Tomorrow"); } }
        /// <summary>
        /// The count n is passed to L10n.F with the InDays key.
        /// </summary>
        public static string InDays(int n) { return L10n.F("InDays", n); }
        public static string NoOrders { get { return L10n.T("NoOrders"); } }
        public static string OrdersHint { get { return L10n.T("OrdersHint"); } }
        public static string OrderUrgent { get { return L10n.T("OrderUrgent"); } }
        public static string OrderReady { get { return L10n.T("OrderReady"); } }
        public static string EveryDay { get { return L10n.T("EveryDay"); } }
        /// <summary>
        /// The count n is passed to L10n.F with the OrderCounted key.
        /// </summary>
        public static string OrderCounted(int n) { return L10n.F("OrderCounted", n); }
        public static string OrderOnPallets { get { return L10n.T("OrderOnPallets"); } }
        public static string PadClose { get { return L10n.T("PadClose"); } }
    }
}
