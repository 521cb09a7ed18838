using System;
using System.Linq;

namespace GK2DayPlanner
{
    // The join to the GK2 framework (ru.garsatro.gk2.framework, a soft dependency):
    // its settings menu shows each setting's name and description in the
    // framework's language, and the section names from its localization files.
    internal static class Framework
    {
        public static void TryRegister(Plugin plugin)
        {
            try
            {
                // The framework's assembly is loaded only where the framework is installed.
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "GK2.Framework")) return;
                int n = 0;
                foreach (var kv in plugin.Config)
                {
                    var attr = kv.Value.Description.Tags.OfType<ConfigurationManagerAttributes>().FirstOrDefault();
                    if (attr == null) continue;
                    attr.DispName = FwText.L(attr.DispName);
                    attr.Description = FwText.L(kv.Value.Description.Description);
                    n++;
                }
                SectionNames.Install();
                Diag.Log("framework: " + n + " settings named in its menu");
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("Framework settings menu: " + e.Message);
            }
        }
    }
}
