using System;
using System.Collections.Generic;

namespace GK2DayPlanner
{
    /// <summary>
    /// Offers this mod to the family's settings app through the application domain's data under
    /// <c>gk2.sydavik.settings.v1</c>: a shared dictionary holding, under each mod's GUID, a
    /// dictionary of plain values (name, version, its config file and an open delegate). The app
    /// writes its own <c>capturing</c> field into the same record.
    /// </summary>
    internal static class SaLink
    {
        internal const string Key = "gk2.sydavik.settings.v1";

        /// <summary>The shared record, created where a later domain caller will find it.</summary>
        internal static Dictionary<string, object> Record()
        {
            var domain = AppDomain.CurrentDomain;
            // The same lock the wheel list uses, so two first callers never each store a record.
            lock (typeof(AppDomain))
            {
                var record = domain.GetData(Key) as Dictionary<string, object>;
                if (record != null) return record;
                record = new Dictionary<string, object>();
                domain.SetData(Key, record);
                return record;
            }
        }

        internal static void Join(Plugin plugin, Action open)
        {
            try
            {
                var entry = new Dictionary<string, object>
                {
                    { "name", "GK2 Thoughtful Week" },
                    { "version", Plugin.Version },
                    { "config", plugin.Config },
                    { "open", open },
                };
                var record = Record();
                lock (record) { record[Plugin.Guid] = entry; }
                Diag.Log("settings app: entry " + Plugin.Guid + " published to " + Key);
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning("Settings app entry not added: " + ex.Message);
            }
        }
    }

    // What the settings app says about itself in the shared record.
    internal static class SaSettings
    {
        // True while the app captures a shortcut; an absent, unreadable or throwing
        // answer counts as false.
        internal static bool Capturing()
        {
            try
            {
                var record = AppDomain.CurrentDomain.GetData(SaLink.Key) as Dictionary<string, object>;
                if (record == null) return false;
                object raw;
                // Only the value is read under the lock; the app's delegate runs outside it.
                lock (record) { record.TryGetValue("capturing", out raw); }
                var capturing = raw as Func<bool>;
                return capturing != null && capturing();
            }
            catch { return false; }
        }
    }
}
