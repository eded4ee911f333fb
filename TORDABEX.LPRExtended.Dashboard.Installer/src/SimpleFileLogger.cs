/*
 * Appends timestamped lines to a single log file per process run. The file is chosen on the first
 * call, and a lock serializes writers so any thread can log.
 */
using System;
using System.IO;

namespace TORDABEX.LPRExtended.Dashboard.Installer
{
    class SimpleFileLogger
    {
        static private readonly object _locker = new object();
        /// <summary>
        /// Null until the first Log call; after that it stays fixed for the life of the process.
        /// </summary>
        static private string _path = null;

        static internal string LogFilePath { get { return _path; } }
        static internal void Log(string message)
        {
            lock (_locker)
            {
                if (String.IsNullOrEmpty(_path))
                {
                    // The timestamp in the name gives each run its own file, e.g.
                    // TORDABEX.LPRExtendedDashboard.Installer.20240101_120000.log.
                    var fileName = "TORDABEX.LPRExtendedDashboard.Installer." + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
                    var directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TORDABEX\\LPRExtendedDashboard\\Logs";
                    // If the shared application-data folder has no TORDABEX log directory, the
                    // file goes to the root of drive C instead; the directory is never created
                    // here.
                    if (Directory.Exists(directory))
                    {
                        _path = Path.Combine(directory, fileName);
                    }
                    else
                    {
                        _path = Path.Combine("c:\\", fileName);
                    }
                }

                // Each entry is a day-first timestamp, a tab and then the message.
                var text = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "\t" + message + Environment.NewLine;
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
