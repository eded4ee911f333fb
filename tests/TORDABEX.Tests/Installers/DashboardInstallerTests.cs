using Xunit;

namespace TORDABEX.Tests.Installers
{
    /// <summary>005, the intrusion dashboard installer.</summary>
    public class DashboardInstallerTests
    {
        private const string Exe = "TORDABEX.Dashboard.Installer.exe";

        [Fact]
        public void InstallRegistersTheApplicationAndCreatesTheSelectedViewsThenStopsAtTheLicenceFolderRuleWhichMonoCannotSet()
        {
            using (var run = new InstallerRun())
            {
                string installPath = run.Parameter("installPath", run.Folder + "/dashboard");

                var install = run.InstallUtil(Exe, installPath, run.ConnectionString("Surveillance"),
                    "/DASHBOARD_SPC=1", "/DASHBOARD_GRANDSTREAM=1", "/DASHBOARD_GALAXY=1");

                // The access rule on <installPath>\License is the last step: Directory.GetAccessControl throws
                // on Mono, and the installer turns that into InstallException.
                Assert.Equal(1, install.ExitCode);
                Assert.Contains("InstallException: Operation is not supported on this platform.", install.Output);
                Assert.True(run.HasApplication("IntrusionDashboard"));
                foreach (string view in new[] { "DASHBOARD_ALARMS", "DASHBOARD_EVENTS", "DASHBOARD_SPC_EVENTS_PANEL", "DASHBOARD_CALLS_GRAPH_DATES", "DASHBOARD_GALAXY_EVENTS_PANEL" })
                {
                    Assert.True(run.Sql.Catalog.Exists("VIEW", view), view);
                }

                var uninstall = run.InstallUtil(Exe, "/u", installPath);

                Assert.Equal(0, uninstall.ExitCode);
                Assert.False(run.HasApplication("IntrusionDashboard"));
            }
        }

        [Fact]
        public void OnlyAOneSelectsAViewSetAndTheIntrusionViewsComeWithSpcOrGalaxy()
        {
            using (var run = new InstallerRun())
            {
                run.InstallUtil(Exe, run.Parameter("installPath", run.Folder), run.ConnectionString("Surveillance"), "/DASHBOARD_GALAXY=1", "/DASHBOARD_SPC=true", "/DASHBOARD_GRANDSTREAM= 1");

                Assert.True(run.Sql.Catalog.Exists("VIEW", "DASHBOARD_EVENTS"));
                Assert.True(run.Sql.Catalog.Exists("VIEW", "DASHBOARD_GALAXY_EVENTS_ZONE"));
                Assert.False(run.Sql.Catalog.Exists("VIEW", "DASHBOARD_SPC_EVENTS_ZONE"));
                Assert.False(run.Sql.Catalog.Exists("VIEW", "DASHBOARD_CALL_DURATION"));
            }
            using (var run = new InstallerRun())
            {
                var install = run.InstallUtil(Exe, run.Parameter("installPath", run.Folder), run.ConnectionString("Surveillance"), "/DASHBOARD_GRANDSTREAM=1");

                Assert.Contains("CREATE OR ALTER VIEW DASHBOARD_CALL_DURATION", run.Record);
                Assert.False(run.Sql.Catalog.Exists("VIEW", "DASHBOARD_EVENTS"));
                Assert.Contains("Operation is not supported on this platform.", install.Output);
            }
        }
    }
}
