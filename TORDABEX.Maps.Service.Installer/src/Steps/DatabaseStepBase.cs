/*
 * Holds the static settings and SQL helpers shared by the database steps. The installer sets the
 * settings once before a step runs, and every step sees the same values.
 */
using System.Data.SqlClient;

namespace TORDABEX.Maps.Service.Installer.Steps
{
    /// <summary>
    /// Base class for the database installation steps
    /// </summary>
    abstract class DatabaseStepBase
    {
        abstract internal bool Install();

        /// <summary>
        /// The steps insert DB and Username unquoted into DDL scripts, so they must be valid SQL
        /// identifiers.
        /// </summary>
        public static string DB { get; set; }

        public static string Username { get; set; }

        public static string Password { get; set; }

        /// <summary>
        /// Connection used for server-level work such as creating the database and login.
        /// </summary>
        public static string MasterConnectionString { get; set; }
        public static string ConnectionString { get; set; }

        /// <summary>
        /// Returns the first column of the first row, or null when no row comes back. Any
        /// parameters are attached before the command runs.
        /// </summary>
        protected static object ExecuteSQLScalar(string script, SqlConnection currentConnection, params SqlParameter[] parameters)
        {
            object resultObj = null;

            using (SqlCommand currentCommand = new SqlCommand(script, currentConnection))
            {
                if (parameters != null)
                    currentCommand.Parameters.AddRange(parameters);
                resultObj = currentCommand.ExecuteScalar();
            }

            return resultObj;
        }
        protected static void ExecuteSQLScript(string script, SqlConnection currentConnection)
        {
            using (SqlCommand currentCommand = new SqlCommand(script, currentConnection))
            {
                currentCommand.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Doubles each single quote and turns null into an empty string, so it's becomes it''s.
        /// </summary>
        protected static string QuoteLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
        protected static void Log(string message)
        {
            SimpleFileLogger.Log(message);
        }
        /// <summary>
        /// The default uninstall does nothing and reports success.
        /// </summary>
        internal virtual bool Uninstall()
        {
            return true;
        }
    }
}
