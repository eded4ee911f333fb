using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TORDABEX.Tests.Installers
{
    /// <summary>007, the Grandstream dashboard installer.</summary>
    public class GrandstreamDashboardInstallerTests
    {
        private const string Exe = "TORDABEX.Grandstream.Dashboard.Installer.exe";

        [Fact]
        public void InstallRegistersTheApplicationAndCreatesTheTwelveViewsAndUninstallRemovesTheApplication()
        {
            using (var run = new InstallerRun())
            {
                string installPath = run.Parameter("installPath", run.Folder + "/grandstream");

                var install = run.InstallUtil(Exe, installPath, run.ConnectionString("Surveillance"));

                Assert.Equal(0, install.ExitCode);
                Assert.True(run.HasApplication("GrandstreamDashboard"));
                string[] views = Regex.Matches(run.Record, @"CREATE OR ALTER VIEW (\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                Assert.Equal(12, views.Length);
                Assert.Equal("DASHBOARD_ALARMS", views[0]);
                Assert.Equal("DASHBOARD_EVENTS_PANEL", views[11]);
                // The dates graph adds up each type's calls of the day (the stand-in doesn't run views).
                Assert.Equal(3, Regex.Matches(run.Record, @"sum\(count\) count FROM DASHBOARD_CALLS_GRAPH_COUNT").Count);

                var uninstall = run.InstallUtil(Exe, "/u", installPath);

                Assert.Equal(0, uninstall.ExitCode);
                Assert.False(run.HasApplication("GrandstreamDashboard"));
            }
        }

        [Fact]
        public void AnEmptyConnectionStringFallsBackToWindowsAuthenticationOnLocalhostAndTheInstallFails()
        {
            using (var run = new InstallerRun())
            {
                var install = run.InstallUtil(Exe, run.Parameter("installPath", run.Folder), "/CONNECTIONSTRING=");

                Assert.Equal(1, install.ExitCode);
                Assert.Contains("InstallException", install.Output);
                Assert.True(run.HasApplication("GrandstreamDashboard"));   // the site comes before the views
                Assert.Equal("", run.Record);
            }
        }
    }
}
