/*
 * Base for the SQL install steps. Its connection settings are static, so a value set once, for
 * example ConnectionString, is seen by every derived step. It declares Install, gives Uninstall a
 * default that returns true and does nothing, and provides command helpers and file logging.
 */
using System.Data.SqlClient;

namespace TORDABEX.Grandstream.Dashboard.Installer.Steps
{
    abstract class DatabaseStepBase
    {
        public static string DB { get; set; }
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static string ConnectionString { get; set; }


        abstract internal bool Install();

        internal virtual bool Uninstall()
        {
            return true;
        }

        #region Helpers
        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows. Unlike
        /// CreateView, it lets exceptions reach the caller.
        /// </summary>
        protected static object ExecuteSQLScalar(string script, SqlConnection currentConnection)
        {
            object result = null;
            using (var cmd = new SqlCommand(script, currentConnection))
            {
                result = cmd.ExecuteScalar();
            }
            return result;
        }

        /// <summary>
        /// Runs the script without reading any results. Exceptions reach the caller.
        /// </summary>
        protected static void ExecuteSQLScript(string script, SqlConnection currentConnection)
        {
            using (var cmd = new SqlCommand(script, currentConnection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        protected static void Log(string message)
        {
            SimpleFileLogger.Log(message);
        }
        #endregion
    }
}
