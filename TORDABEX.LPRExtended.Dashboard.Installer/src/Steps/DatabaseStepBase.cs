using System.Data.SqlClient;
using System.Security.Principal;

namespace TORDABEX.LPRExtended.Dashboard.Installer.Steps
{
    /// <summary>
    /// Base class for the setup steps that work on the database. ConnectionString is static and
    /// shared by every step, so it must be set before any step is created and run.
    /// </summary>
    abstract class DatabaseStepBase
    {
        /// <summary>
        /// Gets or sets the database.
        /// </summary>
        /// <value>
        /// The database.
        /// </value>
        public static string DB { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public static string Username { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public static string Password { get; set; }

        public static string ConnectionString { get; set; }

        /// <summary>
        /// Installs this instance.
        /// </summary>
        internal abstract bool Install();

        /// <summary>
        /// Uninstalls this instance.
        /// </summary>
        internal virtual bool Uninstall()
        {
            return true;
        }

        /// <summary>
        /// Executes the SQL scalar.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <returns></returns>
        protected static object ExecuteSQLScalar(string script, SqlConnection currentConnection)
        {
            object result = null;
            using (SqlCommand command = new SqlCommand(script, currentConnection))
                result = command.ExecuteScalar();

            return result;
        }

        /// <summary>
        /// Executes the SQL script.
        /// </summary>
        /// <param name="script">The script.</param>
        protected static void ExecuteSQLScript(string script, SqlConnection currentConnection)
        {
            using (SqlCommand command = new SqlCommand(script, currentConnection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        protected static void Log(string message)
        {
            SimpleFileLogger.Log(message);
        }
    }
}
