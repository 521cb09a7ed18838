using BepInEx.Configuration;

namespace GK2DayPlanner
{
    // Setting descriptions with Configuration Manager attributes: display name,
    // order, and the advanced and hidden flags.
    internal static class ConfigManagerDescriptions
    {
        public static ConfigDescription CreateDescription(string description, string name, int order, bool advanced = false,
                                          AcceptableValueBase range = null, bool browsable = true)
        {
            // Configuration Manager lists higher Order values first, so lower order numbers here
            // come first. Example: 90 becomes 910.
            var attr = new ConfigurationManagerAttributes { DispName = name, Order = 1000 - order };
            // The flags are only set when they differ from the default; otherwise they are left
            // unset.
            if (advanced) attr.IsAdvanced = true;
            if (!browsable) attr.Browsable = false;
            return new ConfigDescription(description, range, attr);
        }
    }
}
