/*
 * Appends timestamped lines to a single log file per process run, choosing its name on the first
 * call and reusing it afterwards.
 */
using System;
using System.IO;

namespace TORDABEX.Maps.Service.Installer
{
    /// <summary>
    /// Simple internal logging to file class
    /// </summary>
    class SimpleFileLogger
    {
        /// <summary>
        /// The lock serialises both the one-time path choice and every file write across threads.
        /// </summary>
        static readonly object _locker = new object();

        static string _path = null;

        internal static string LogFilePath => _path;

        internal static void Log(string message)
        {
            lock (_locker)
            {
                // The name is fixed by the time of the first message. It goes to the
                // TORDABEX\Maps\Logs folder under common application data when that folder exists,
                // otherwise to the C: drive root.
                if (string.IsNullOrEmpty(_path))
                {
                    string filename = "TORDABEX.Maps.Service.Installer." + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TORDABEX\\Maps\\Logs";
                    if (Directory.Exists(folder))
                        _path = Path.Combine(folder, filename);
                    else
                        _path = Path.Combine("c:\\", filename);
                }

                // Each line is a day/month/year timestamp, a tab, then the message.
                string msg = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "\t" + message + Environment.NewLine;
                if (!File.Exists(_path))
                {
                    File.WriteAllText(_path, msg);
                }
                else
                {
                    File.AppendAllText(_path, msg);
                }
            }
        }
    }
}
