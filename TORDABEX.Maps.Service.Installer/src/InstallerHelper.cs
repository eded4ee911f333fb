/*
 * Sets up the product when installutil.exe runs the install and uninstall passes on this assembly.
 * After install it first fills the static settings shared by the database steps. It then creates
 * the database and login, registers the web application in IIS, and grants access on the map image
 * folder, in that order. If a step fails, the chain stops and the error is logged and rethrown as
 * an InstallException. After uninstall it only removes the IIS application and pool. Settings
 * reach the steps through static properties, so each Setup method must run before the step that
 * reads them.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Configuration.Install;
using TORDABEX.Maps.Service.Installer.Steps;

namespace TORDABEX.Maps.Service.Installer
{
    /// <summary>
    /// RunInstaller(true) lets installutil.exe find and run this installer class in the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class InstallerHelper : System.Configuration.Install.Installer
    {
        /// <summary>
        /// One name is used as the IIS site name, the database name and the login name.
        /// </summary>
        const string sitename = "TORDABEXMaps";

        /// <summary>
        /// The entry point only prints usage, because the real work runs when installutil loads the
        /// assembly.
        /// </summary>
        public static void Main ()
        {
            Console.WriteLine("Usage : installutil.exe Installer.exe ");
        }

        public InstallerHelper()
        {            
            AfterInstall += InstallerHelper_AfterInstall;
            AfterUninstall += InstallerHelper_AfterUninstall;
        }
        void SetupIIS()
        {
            CreateIISSite.SiteName = sitename;
            // installPath comes from the installer command line. Trailing backslashes are trimmed
            // so the later "\wwwroot\img\map" append does not double them. Without the parameter,
            // CreateIISSite keeps its default path.
            if (!string.IsNullOrEmpty(Context.Parameters["installPath"]))
            {
                CreateIISSite.InstallPath = Context.Parameters["installPath"].Trim().TrimEnd('\\');
            }
        }
        void SetupConnectionString()
        {
            DatabaseStepBase.DB = sitename;
            DatabaseStepBase.Username = sitename;
            DatabaseStepBase.Password = "<DATABASE_PASSWORD>";

            // Compose connection string
            if (Context.Parameters.ContainsKey("CONNECTIONSTRING") && !string.IsNullOrWhiteSpace(Context.Parameters["CONNECTIONSTRING"]))
            {
                DatabaseStepBase.MasterConnectionString = Context.Parameters["CONNECTIONSTRING"];
            }
            else
            {
                // The fallback uses Windows authentication against master on the local default
                // instance.
                DatabaseStepBase.MasterConnectionString = "Server=localhost;Integrated security=SSPI;database=master";
            }
            var connectionString = new System.Data.SqlClient.SqlConnectionStringBuilder(DatabaseStepBase.MasterConnectionString);
            // Only the server is reused from the master string. The application string switches to
            // SQL authentication with the fixed login, so Server=db01 in the master string yields
            // Data Source=db01;Initial Catalog=TORDABEXMaps;User ID=TORDABEXMaps;...
            DatabaseStepBase.ConnectionString = "Data Source=" + connectionString.DataSource + ";Initial Catalog=" + DatabaseStepBase.DB + ";User ID=" + DatabaseStepBase.Username + ";Password=" + DatabaseStepBase.Password + ";Persist Security Info=False;";
        }
        private void InstallerHelper_AfterInstall(object sender, InstallEventArgs e)
        {
            SetupConnectionString();
            try
            {
                var successed = new CreateUserAndDatabase().Install();
                if (!successed)
                {
                    throw new InstallException("Error creating database");
                }
                SetupIIS();
                successed = CreateIISSite.Install();
                if (!successed)
                {
                    throw new InstallException("Error creating website");
                }
                // Expansion is needed because the default InstallPath contains %SystemDrive%.
                var mapFolder = Environment.ExpandEnvironmentVariables(CreateIISSite.InstallPath + "\\wwwroot\\img\\map");
                if (!System.IO.Directory.Exists(mapFolder))
                {
                    System.IO.Directory.CreateDirectory(mapFolder);
                }
                AddPermissionToMapFolder.Install(new System.IO.DirectoryInfo(mapFolder));              
            }
            catch (Exception ex)
            {
                SimpleFileLogger.Log(ex.Message);
                // Wrapping the exception in InstallException makes the installer framework treat
                // the install as failed. The step failures thrown above also land here, so they
                // get logged.
                throw new InstallException(ex.Message);
            }
            
        }

        private void InstallerHelper_AfterUninstall(object sender, InstallEventArgs e)
        {
            // SetupIIS must run first so the static SiteName and InstallPath match what the
            // install used.
            SetupIIS();
            CreateIISSite.Uninstall();
        }
    }
}
