/*
 * Writes timestamped lines to one installer log file, serialising writers with a lock. The path is
 * chosen on the first Log call and reused for the rest of the process, so every message from one
 * run lands in the same file.
 */
using System;
using System.IO;

namespace TORDABEX.Dashboard.Installer
{
    class SimpleFileLogger
    {
        static readonly object _locker = new object();
        /// <summary>
        /// Null until the first Log call, so LogFilePath returns null before anything has been
        /// logged.
        /// </summary>
        static string _path = null;

        internal static string LogFilePath
        {
            get { return _path; }
        }

        internal static void Log(string message)
        {
            lock (_locker)
            {
                if (String.IsNullOrEmpty(_path))
                {
                    // The name embeds the local time of the first call, down to the second, so
                    // separate runs get separate files.
                    string fileName = "TORDABEX.IntrusionDashboard.Installer." + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";

                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TORDABEX\\IntrusionDashboard\\Logs";

                    if (Directory.Exists(folder))
                    {
                        _path = Path.Combine(folder, fileName);
                    }
                    else
                    {
                        // If the Logs folder under the common application data directory does not
                        // exist, the file goes to the root of drive C instead. The folder is never
                        // created here.
                        _path = Path.Combine("c:\\", fileName);
                    }
                }

                // Each line is the local time as day/month/year hours:minutes:seconds, then a tab,
                // then the message.
                string line = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "\t" + message + Environment.NewLine;

                // The first write creates the file and later writes append to it.
                if (!File.Exists(_path))
                {
                    File.WriteAllText(_path, line);
                }
                else
                {
                    File.AppendAllText(_path, line);
                }
            }
        }
    }
}
