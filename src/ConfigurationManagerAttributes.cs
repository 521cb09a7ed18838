namespace GK2DayPlanner
{
    // Read by the settings menus (Configuration Manager and the GK2 framework) from a
    // setting's tags; a member left null keeps the menu's own default.
    internal sealed class ConfigurationManagerAttributes
    {
        public string DispName;
        public string Description;
        public int? Order;
        public bool? IsAdvanced;
        public bool? Browsable;
    }
}
