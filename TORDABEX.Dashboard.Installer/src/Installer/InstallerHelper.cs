/*
 * Runs as an InstallUtil custom action. After install it creates the IIS site, builds the SQL
 * Server dashboard views chosen by the DASHBOARD_* parameters, then widens permissions on the
 * site's License folder; after uninstall it calls CreateIISSite.Uninstall. Settings pass through
 * static state: SetupIIS fills CreateIISSite and SetupConnectionString fills
 * DatabaseStepBase.ConnectionString, so each must run before the step that reads it. Any failure
 * during install is logged and rethrown as InstallException.
 */
using System;
using System.Configuration.Install;
using TORDABEX.Dashboard.Installer.Steps;
using TORDABEX.Maps.Service.Installer.Steps;
using System.IO;

namespace TORDABEX.Dashboard.Installer
{
    /// <summary>
    /// Custom action Installer.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class InstallerHelper : System.Configuration.Install.Installer
    {
        private const string sitename = "IntrusionDashboard";

        //InstallUtil.exe calls this function. If it's not part of project, InstallUtil.exe throws error.
        public static void Main()
        {
            Console.WriteLine("Usage : installutil.exe Installer.exe ");
        }

        public InstallerHelper()
        {
            // The work runs in the After* events, once the base installer has finished, with
            // Context.Parameters holding the values passed to the installer.
            AfterInstall += new InstallEventHandler(InstallerHelper_AfterInstall);
            AfterUninstall += new InstallEventHandler(InstallerHelper_AfterUninstall);
        }

        private void SetupIIS()
        {           
            CreateIISSite.SiteName = sitename;

            if (!string.IsNullOrEmpty(Context.Parameters["installPath"]))
            {
                // Whitespace and trailing backslashes are stripped so that later code can append
                // \License directly; for example " C:\Sites\Dash\ " becomes C:\Sites\Dash. Without
                // installPath, InstallPath keeps whatever value it already holds.
                CreateIISSite.InstallPath =
                    Context.Parameters["installPath"].Trim().TrimEnd('\\');
            }
        }

        private void SetupConnectionString()
        {
            if (Context.Parameters.ContainsKey("CONNECTIONSTRING") && !string.IsNullOrWhiteSpace(Context.Parameters["CONNECTIONSTRING"]))
            {
                DatabaseStepBase.ConnectionString = Context.Parameters["CONNECTIONSTRING"];
            }
            else
            {
                // Fallback when CONNECTIONSTRING is missing or blank: Windows integrated
                // authentication against a local database named Surveillance.
                DatabaseStepBase.ConnectionString = "Server=localhost;Integrated security=SSPI;database=Surveillance";

            }
        }

        private void InstallerHelper_AfterInstall(object sender, InstallEventArgs e)
        {
            try
            {
                // Each feature flag is on only when its parameter is exactly "1".
                bool spc = GetParameter("DASHBOARD_SPC");
                bool grandstream = GetParameter("DASHBOARD_GRANDSTREAM");
                bool galaxy = GetParameter("DASHBOARD_GALAXY");

                // The site must exist before the views; a false result aborts everything that
                // follows.
                SetupIIS();
                if (!CreateIISSite.Install())
                {
                    throw new InstallException("Error creating website");
                }

                SetupConnectionString();

                // The intrusion step creates DASHBOARD_EVENTS, which the SPC and Galaxy views
                // select from, so it runs first whenever either of them is requested.
                if ((spc || galaxy) && !new CreateIntrusionDashboardViews().Install())
                {
                    throw new InstallException("Error creating intrusion dashboard views");
                }

                if(spc && !new CreateSPCDashboardViews().Install())
                {
                    throw new InstallException("Error creating SPC dashboard views");
                }

                if (grandstream && !new CreateGrandstreamDashboardViews().Install())
                {
                    throw new InstallException("Error creating Grandstream dashboard views. Do you have latest GrandStream plugin for Milestone?");
                }

                if (galaxy && !new CreateGalaxyDashboardViews().Install())
                {
                    throw new InstallException("Error creating Galaxy dashboard views");
                }

                // Reached only after every requested step succeeded; the folder path is the
                // trimmed InstallPath plus License.
                FileAccessHelper.AddPermissionsToDirectory(new DirectoryInfo(CreateIISSite.InstallPath + "\\License"));
            }
            catch (Exception error)
            {
                // The InstallExceptions thrown above also land here and are re-wrapped. Only the
                // message text reaches the log and the new exception.
                SimpleFileLogger.Log(error.Message);
                throw new InstallException(error.Message);
            }
        }

        private void InstallerHelper_AfterUninstall(object sender, InstallEventArgs e)
        {
            // SetupIIS sets the same site name and path as during install, so Uninstall targets
            // that site.
            SetupIIS();
            CreateIISSite.Uninstall();
        }

        private bool GetParameter(string parameter)
        {
            // Values such as "true", "yes" or " 1" count as false, as does a missing key.
            return (Context.Parameters.ContainsKey(parameter) && !string.IsNullOrWhiteSpace(Context.Parameters[parameter]) && Context.Parameters[parameter] == "1");
        }
    }
}
