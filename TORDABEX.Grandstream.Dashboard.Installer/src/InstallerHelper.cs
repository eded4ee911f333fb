/*
 * Registers an installer class that installutil runs. After install it creates an IIS application
 * with its own pool, then creates SQL views for the dashboard. After uninstall it removes that
 * application and pool. Settings pass through static properties on the step classes, so SetupIIS
 * must run before any CreateIISSite call, and SetupConnectionString must run before
 * CreateDashboardViews.Install. Every failure is written to one shared log file by
 * SimpleFileLogger and then rethrown as InstallException.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace TORDABEX.Grandstream.Dashboard.Installer
{
    /// <summary>
    /// RunInstaller(true) is what makes installutil create this class and raise its install and
    /// uninstall events.
    /// </summary>
    [RunInstaller(true)]
    public class InstallerHelper : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Base name for the IIS objects: the pool becomes "GrandstreamDashboard AppPool" and the
        /// application path becomes "/GrandstreamDashboard".
        /// </summary>
        private const string sitename = "GrandstreamDashboard";

        /// <summary>
        /// Running the executable directly only prints usage. The real work happens when
        /// installutil loads the assembly and raises the events wired in the constructor.
        /// </summary>
        public static void Main()
        {
            Console.WriteLine("Usage : installutil.exe Installer.exe ");
        }

        public InstallerHelper()
        {
            // The work runs in the After handlers, so it starts only once the base install or
            // uninstall has finished.
            this.AfterInstall += new InstallEventHandler(InstallerHelper_AfterInstall);
            this.AfterUninstall += new InstallEventHandler(InstallerHelper_AfterUninstall);
        }

        /// <summary>
        /// Stores the site name and, if one was given, the installPath parameter in CreateIISSite's
        /// static properties. Without installPath, the default path stays. For example, "
        /// D:\web\dash\ " becomes "D:\web\dash" after Trim and TrimEnd.
        /// </summary>
        private void SetupIIS()
        {
            Installer.Steps.CreateIISSite.SiteName = sitename;

            if (!string.IsNullOrEmpty(Context.Parameters["installPath"]))
            {
                Installer.Steps.CreateIISSite.InstallPath = Context.Parameters["installPath"].Trim().TrimEnd('\\');
            }
        }

        private void SetupConnectionString()
        {
            // A missing, empty or whitespace-only CONNECTIONSTRING falls back to a local
            // integrated-security connection to the Surveillance database.
            if (Context.Parameters.ContainsKey("CONNECTIONSTRING") && !string.IsNullOrWhiteSpace(Context.Parameters["CONNECTIONSTRING"]))
            {
                Installer.Steps.DatabaseStepBase.ConnectionString = Context.Parameters["CONNECTIONSTRING"];
            }
            else
            {
                Installer.Steps.DatabaseStepBase.ConnectionString = "Server=localhost;Integrated security=SSPI;database=Surveillance";
            }
        }

        /// <summary>
        /// The IIS site comes first and the views second. A false result from either step stops the
        /// sequence, so the views are never attempted if the site fails.
        /// </summary>
        private void InstallerHelper_AfterInstall(object sender, InstallEventArgs e)
        {
            try
            {
                SetupIIS();

                if (!Installer.Steps.CreateIISSite.Install())
                {
                    throw new InstallException("Error creating website");
                }

                // This must come before CreateDashboardViews, which builds its SqlConnection from
                // the static ConnectionString.
                SetupConnectionString();

                if (!new Installer.Steps.CreateDashboardViews().Install())
                {
                    throw new InstallException("Error creating dashboard views. Do you have latest GrandStream plugin for Milestone?");
                }
            }
            catch (Exception ex)
            {
                // This catch also receives the two InstallExceptions thrown above, so every
                // failure is logged once and rethrown carrying only its message.
                SimpleFileLogger.Log(ex.Message);
                throw new InstallException(ex.Message);
            }
        }

        private void InstallerHelper_AfterUninstall(object sender, InstallEventArgs e)
        {
            // Calling SetupIIS again means Uninstall looks for the same pool and application names
            // that Install created.
            SetupIIS();

            Installer.Steps.CreateIISSite.Uninstall();
        }
    }


    /// <summary>
    /// Writes timestamped lines to one file per process. The path is chosen on the first call and
    /// reused after that. The lock serializes both the path setup and the file writes.
    /// </summary>
    internal class SimpleFileLogger
    {
        static readonly object _locker = new object();
        static string _path = null;

        internal static string LogFilePath
        {
            get
            {
                return _path;
            }
        }

        internal static void Log(string message)
        {
            lock (_locker)
            {
                // The file name includes the time of the first log call, so each installer run
                // writes to a new file. The log folder must already exist; if it doesn't, the file
                // goes to the root of drive C.
                if (string.IsNullOrEmpty(_path))
                {
                    string logFileName = $"TORDABEX.GrandstreamDashboard.Installer.{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.log";
                    string logFolder = $@"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\TORDABEX\GrandstreamDashboard\Logs";

                    if (Directory.Exists(logFolder))
                    {
                        _path = Path.Combine(logFolder, logFileName);
                    }
                    else
                    {
                        _path = Path.Combine(@"c:\", logFileName);
                    }
                }

                // Each line is the local time, a tab, the message and a newline, for example
                // "05/03/2024 14:07:09<TAB>Error creating website".
                string text = $"{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")}\t{message}{Environment.NewLine}";

                // The file is created on the first write, and later writes append to it.
                if (!File.Exists(_path))
                {
                    File.WriteAllText(_path, text);
                }
                else
                {
                    File.AppendAllText(_path, text);
                }
            }
        }
    }
}
