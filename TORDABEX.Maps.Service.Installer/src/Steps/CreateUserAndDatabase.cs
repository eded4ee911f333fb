/*
 * Provisions SQL Server over one connection opened with MasterConnectionString, running each step
 * only if the previous one succeeded. A step that fails logs the exception type and message and
 * returns false instead of throwing, so later steps never run. Existing databases and logins are
 * left untouched. The database user is dropped and recreated on every run, so running again
 * restores the user-to-login mapping. The static DB, Username and Password must be set before
 * Install is called.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace TORDABEX.Maps.Service.Installer.Steps
{
    /// <summary>
    /// 1. Create the database (if not exists)
    /// 2. Create the login (if not exists)
    /// 3. Add the user to the database as db_owner
    /// </summary>
    class CreateUserAndDatabase : DatabaseStepBase
    {
		/// <summary>
		/// Install only checks that this folder exists. CREATE DATABASE below names no files, so
		/// the server's default locations are used.
		/// </summary>
		public string DatabasePath { get; set; } = @"C:\ProgramData\TORDABEX\Maps\";
		internal override bool Install()
        {
            if (!Directory.Exists(DatabasePath))
            {
                Log("\t\tDatabase path '" + DatabasePath + "' not exists");
                return false;
            }
			using (SqlConnection currentConnection = new SqlConnection(MasterConnectionString))
            {
                // The connection stays open for all three steps and is closed in the finally
                // block.
                if (currentConnection != null && currentConnection.State == System.Data.ConnectionState.Closed)
                    currentConnection.Open();
                try
                {
                    //If exists skip
                    string script = "SELECT name FROM master.dbo.sysdatabases WHERE ('[' + name + ']' = @name OR name = @name)";
                    object databaseName = ExecuteSQLScalar(script, currentConnection, new SqlParameter("@name", (object)DB ?? DBNull.Value));
                    // ExecuteScalar returns null when no row matches, so a null or empty result
                    // means the database must be created.
                    if (databaseName != null && databaseName is string && !string.IsNullOrEmpty((string)databaseName))
                    {
                        Log(string.Format("\t\tDatabase '{0}' already exists",databaseName));
                    }
                    else
                    {
                        //Create database
                        script = "CREATE DATABASE " + DB;
                        try
                        {
                            ExecuteSQLScript(script, currentConnection);
                        }
                        catch (Exception e)
                        {
                            string msg = string.Format("{0}: {1}", e.GetType(), e.Message);
                            Log("\t\tFailed to create Database '" + DB + "': " + msg);
                            return false;
                        }
                    }
                    //If login exists skip
                    script = "select loginname from master.dbo.syslogins where ( '[' + name + ']' = @name OR name = @name)";
                    object loginName = ExecuteSQLScalar(script, currentConnection, new SqlParameter("@name", (object)Username ?? DBNull.Value));
                    if (loginName != null && !string.IsNullOrEmpty((string)loginName))
                    {
                        Log(string.Format("\t\tUser '{0}' already exists", loginName));
                    }
                    else
                    {
                        // QuoteLiteral keeps the password a single string literal. The default
                        // database is the one just found or created.
                        script = "CREATE LOGIN " + Username + " WITH PASSWORD = '" + QuoteLiteral(Password) + "', DEFAULT_DATABASE  = " + DB + ";";
                        try
                        {
                            ExecuteSQLScript(script, currentConnection);
                        }
                        catch (Exception e)
                        {
                            string msg = string.Format("{0}: {1}", e.GetType(), e.Message);
                            Log("\t\tFAILED to create DB user '" + Username + "': " + msg);
                            return false;
                        }
                    }
                    //Add User to DB
                    script = "USE " + DB + "; DROP USER IF EXISTS " + Username + "; CREATE USER " + Username + " FOR LOGIN " + Username + "; EXEC sp_addrolemember 'db_owner', '" + QuoteLiteral(Username) + "';";
                    try
                    {
                        ExecuteSQLScript(script, currentConnection);
                    }
                    catch (Exception e)
                    {
                        string msg = string.Format("{0}: {1}", e.GetType(), e.Message);
                        Log("\t\tFailed to grant permissions to user '" + Username + "' in DB: " + msg);
                        return false;
                    }
                }
                finally
                {
                    // Closing here also covers the early returns and any exception thrown by the
                    // checks.
                    if (currentConnection != null && currentConnection.State != System.Data.ConnectionState.Closed)
                        currentConnection.Close();
                }
            }
            return true;
        }        
    }
}
