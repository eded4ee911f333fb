using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace TORDABEX.Tests.Installers
{
    /// <summary>011, the LPR extended dashboard installer.</summary>
    public class LPRExtendedDashboardInstallerTests
    {
        private const string Exe = "TORDABEX.LPRExtended.Dashboard.Installer.exe";

        [Fact]
        public void InstallRegistersTheApplicationFillsBothTablesFromTheDefinitionsAndCreatesTheOccupancyFunction()
        {
            using (var run = new InstallerRun())
            {
                string installPath = run.Parameter("installPath", run.Folder + "/lpr");

                var install = run.InstallUtil(Exe, installPath, run.ConnectionString("Surveillance"));

                Assert.Equal(0, install.ExitCode);
                Assert.True(run.HasApplication("ExtendedLPRDashboard"));
                Assert.True(run.Sql.Catalog.Exists("TABLE", "PlateCountries"));
                Assert.True(run.Sql.Catalog.Exists("TABLE", "CountryNames"));
                Assert.True(run.Sql.Catalog.Exists("FUNCTION", "EnclosureOccupancy"));
                Assert.Contains("@PLATE = 'E', @COUNTRY = 'Spain', @ISO2 = 'ES', @ISO3 = 'ESP'", run.Record);
                Assert.Contains("@ISO2 = 'ES', @ISO3 = 'ESP', @LOCALE = 'es-ES', @NAME = 'España'", run.Record);
                Assert.Equal(4, Regex.Matches(run.Record, @"INSERT INTO \[dbo\]\.\[PlateCountries\]").Count);
                Assert.Equal(8, Regex.Matches(run.Record, @"INSERT INTO \[dbo\]\.\[CountryNames\]").Count);

                var uninstall = run.InstallUtil(Exe, "/u", installPath);

                Assert.Equal(0, uninstall.ExitCode);
                Assert.False(run.HasApplication("ExtendedLPRDashboard"));
                Assert.True(run.Sql.Catalog.Exists("TABLE", "PlateCountries"));   // uninstall leaves the database
            }
        }

        [Fact]
        public void AnInstallThatCanNotFillATableFailsInsteadOfReportingSuccess()
        {
            // The installer with no definitions beside it, then with the plate countries' alone.
            foreach (string[] definitions in new[] { new string[0], new[] { "PlateCountries.json" } })
            {
                using (var run = new InstallerRun())
                {
                    string exe = Path.Combine(run.Folder, Exe);
                    File.Copy(Path.Combine(InstallerRun.Bin, Exe), exe);
                    Directory.CreateDirectory(Path.Combine(run.Folder, "Definitions"));
                    foreach (string file in definitions) File.Copy(Path.Combine(InstallerRun.Bin, "Definitions", file), Path.Combine(run.Folder, "Definitions", file));

                    var install = run.InstallUtil(exe, run.Parameter("installPath", run.Folder + "/lpr"), run.ConnectionString("Surveillance"));

                    Assert.Equal(1, install.ExitCode);
                    Assert.Contains(definitions.Length == 0 ? "Error creating plate countries table" : "Error creating country names table", install.Output);
                }
            }
        }
    }
}
