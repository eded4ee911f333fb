/*
 * Runs the dashboard's setup when installutil installs or uninstalls this assembly: the
 * constructor hooks AfterInstall and AfterUninstall, and those handlers hand all work to the step
 * classes. The steps read static settings instead of taking arguments, so the handlers must first
 * fill CreateIISSite's site name and path and DatabaseStepBase's connection string from the
 * installer context. Install runs the IIS step, then three database steps in a fixed order, and
 * stops at the first one that reports false.
 */
using Microsoft.Win32;
using TORDABEX.LPRExtended.Dashboard.Installer.Steps;
using System;
using System.Configuration.Install;

namespace TORDABEX.LPRExtended.Dashboard.Installer
{
    /// <summary>
    /// RunInstaller(true) lets installutil find and run this class; Main only prints how to invoke
    /// it.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class InstallerHelper : System.Configuration.Install.Installer
    {
        private const string sitename = "ExtendedLPRDashboard";

        public static void Main()
        {
            Console.WriteLine("Usage : installutil.exe Installer.exe ");
        }

        public InstallerHelper()
        {
            this.AfterInstall += InstallerHelper_AfterInstall;
            this.AfterUninstall += InstallerHelper_AfterUninstall;
        }

        private void SetupIIS()
        {
            CreateIISSite.SiteName = sitename;
            if (!string.IsNullOrEmpty(this.Context.Parameters["installPath"]))
            {
                // Surrounding spaces and trailing backslashes are removed, e.g. " D:\Sites\Dash\ "
                // becomes "D:\Sites\Dash"; with no installPath the step keeps its default path.
                CreateIISSite.InstallPath = this.Context.Parameters["installPath"].Trim().TrimEnd('\\');
            }
        }

        private void SetupConnectionString()
        {
            if (this.Context.Parameters.ContainsKey("CONNECTIONSTRING") && !String.IsNullOrWhiteSpace(this.Context.Parameters["CONNECTIONSTRING"]))
            {
                DatabaseStepBase.ConnectionString = this.Context.Parameters["CONNECTIONSTRING"];
            }
            else
            {
                // Used when the CONNECTIONSTRING parameter is missing or blank.
                DatabaseStepBase.ConnectionString = "Server=localhost;Integrated security=SSPI;database=Surveillance";
            }
        }

        private void InstallerHelper_AfterInstall(object sender, InstallEventArgs e)
        {
            try
            {
                SetupIIS();
                if (!CreateIISSite.Install())
                {
                    throw new InstallException("Error creating website");
                }

                SetupConnectionString();
                if (!new CreatePlateCountriesTable().Install())
                {
                    throw new InstallException("Error creating plate countries table");
                }

                if (!new CreateCountryNamesTable().Install())
                {
                    throw new InstallException("Error creating country names table");
                }

                if (!new CreateEnclosureOccupancyFunction().Install())
                {
                    throw new InstallException("Error creating enclosure occupancy function");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the InstallExceptions thrown above, is written to the log
                // file and rethrown as an InstallException so installutil sees the install as
                // failed.
                SimpleFileLogger.Log(ex.Message);
                throw new InstallException(ex.Message);
            }
        }

        private void InstallerHelper_AfterUninstall(object sender, InstallEventArgs e)
        {
            SetupIIS();
            // The false result is not checked; the step logs its own errors and uninstall goes on
            // regardless.
            CreateIISSite.Uninstall();
        }
    }
}
