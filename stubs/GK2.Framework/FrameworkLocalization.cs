// Stand-in for the GK2 framework mod (GK2.Framework), a soft dependency: its language and the
// folder of localization files its settings menu reads. Plain: the host sets both.
namespace GK2.Framework
{
    public static class FrameworkLocalization
    {
        public static string CurrentLanguage;
        public static string Root = "";
        public static readonly System.Collections.Generic.List<string> Reloaded = new System.Collections.Generic.List<string>();

        public static string GetLocalizationDirectory(string modId) { return System.IO.Path.Combine(Root, modId); }
        public static void Reload(string modId) { Reloaded.Add(modId); }
    }
}
