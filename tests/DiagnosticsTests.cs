/*
 * Checks that the Diagnostics switch in the [Debug] section makes the plugin write [Diag] lines at
 * load, when the HUD plate is built, at the evening reminder and ten seconds in, and that no such
 * line appears with it off.
 */
using GK2DayPlanner;
using Xunit;

namespace GK2ThoughtfulWeek.Tests
{
    public class DiagnosticsTests : PluginTest
    {
        [Fact]
        public void Diagnostics_log_the_family_the_records_the_layout_and_the_reminders_decisions()
        {
            WriteCfg("[1 Morning]\nOnLoad = false\n\n[Debug]\nDiagnostics = true\n");
            // _started is a static, so it keeps its value between tests in one process; clearing
            // it lets this load write its start-up lines again.
            SetStatic(typeof(Diag), "_started", false);
            Host.Load();
            Assert.Contains("[Diag] [gk2.thoughtfulweek 0.5.2] plugins loaded: none of the other family's", Log);
            Assert.Contains("[Diag] [gk2.thoughtfulweek 0.5.2] records at start: jobs.v1 absent", Log);
            Host.Run(1f);
            Assert.Matches(@"\[Diag\] HUD plate built at screen 1920x1080: likes counter rect x [-\d.]+ y [-\d.]+ w [\d.]+ h [\d.]+ \(px\), plate rect x", Log);

            Host.SetHour(17.5f);
            Host.Run(10f);
            Assert.True(Log.Contains("[Diag] evening reminder day 1 (day_pride): orders: reminded (2 free); order rewards: quiet (the Pride orders line counts them) => said"), Log);
            Assert.Contains("records 10 s after the game loaded", Log);
        }

        [Fact]
        public void Without_diagnostics_there_are_no_Diag_lines()
        {
            LoadQuiet();
            // Eleven seconds covers the moment when the 10 s records line would be written if
            // diagnostics were on.
            Host.Run(11f);
            Assert.DoesNotContain("[Diag]", Log);
        }
    }
}
