/*
 * Runs the maps service installer executable through InstallUtil on a disposable InstallerRun. It
 * then checks what the installer leaves behind: the web application, the map image folder under
 * the install path, the database, login and user in the SQL catalog, and the record of SQL
 * statements sent. The first test installs twice and then uninstalls. The second lets the database
 * step fail and checks that nothing after it runs.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TORDABEX.Tests.Installers
{
    /// <summary>013, the maps service installer.</summary>
    public class MapsServiceInstallerTests
    {
        /// <summary>
        /// The installer executable passed to every InstallUtil call below.
        /// </summary>
        private const string Exe = "TORDABEX.Maps.Service.Installer.exe";

        [Fact]
        public void InstallCreatesDatabaseLoginUserApplicationAndMapFolderOnceAndUninstallRemovesTheApplication()
        {
            using (var run = new InstallerRun())
            {
                // The database step goes on only when its DatabasePath, C:\ProgramData\TORDABEX\Maps\, exists.
                Directory.CreateDirectory(Path.Combine(run.Folder, @"C:\ProgramData\TORDABEX\Maps\"));
                // The map folder is later expected under this path, at maps/wwwroot/img/map.
                string installPath = run.Parameter("installPath", run.Folder + "/maps");

                var install = run.InstallUtil(Exe, installPath, run.ConnectionString("master"));
                // Both runs get the same install path and master connection string, so the second
                // run shows how the install behaves when everything already exists.
                var again = run.InstallUtil(Exe, installPath, run.ConnectionString("master"));

                Assert.Equal(0, install.ExitCode);
                Assert.Equal(0, again.ExitCode);
                Assert.True(run.HasApplication("TORDABEXMaps"));
                Assert.True(Directory.Exists(Path.Combine(run.Folder, "maps/wwwroot/img/map")));
                Assert.True(run.Sql.Catalog.Exists("DATABASE", "TORDABEXMaps"));
                Assert.True(run.Sql.Catalog.Exists("LOGIN", "TORDABEXMaps"));
                Assert.True(run.Sql.Catalog.Exists("USER", "TORDABEXMaps"));
                // The second run finds the database and the login and creates only the user again.
                Assert.Single(Regex.Matches(run.Record, "CREATE DATABASE TORDABEXMaps").Cast<Match>());
                Assert.Single(Regex.Matches(run.Record, "CREATE LOGIN TORDABEXMaps").Cast<Match>());
                // Two matches, one for each run, because the user statement is sent on both.
                Assert.Equal(2, Regex.Matches(run.Record, "CREATE USER TORDABEXMaps FOR LOGIN TORDABEXMaps").Count);

                // Uninstall gets /u and the install path but no connection string. Only the
                // application's removal is checked, not the database's.
                var uninstall = run.InstallUtil(Exe, "/u", installPath);

                Assert.Equal(0, uninstall.ExitCode);
                Assert.False(run.HasApplication("TORDABEXMaps"));
            }
        }

        [Fact]
        public void AFailingDatabaseStepStopsTheInstallWithInstallExceptionBeforeTheSite()
        {
            using (var run = new InstallerRun())
            {
                // No DatabasePath folder is created here, so the database step fails.
                var install = run.InstallUtil(Exe, run.Parameter("installPath", run.Folder), run.ConnectionString("master"));

                // Exit code 1 comes with the InstallException in the output and the same error in
                // the log, and no application exists, so the site step never ran.
                Assert.Equal(1, install.ExitCode);
                Assert.Contains("System.Configuration.Install.InstallException: Error creating database", install.Output);
                Assert.Contains("Error creating database", run.Log);
                Assert.False(run.HasApplication("TORDABEXMaps"));
                Assert.Equal("", run.Record);   // the missing DatabasePath stops the step before it connects
            }
        }
    }
}
