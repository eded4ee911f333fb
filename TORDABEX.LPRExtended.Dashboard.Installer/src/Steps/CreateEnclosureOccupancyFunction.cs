using System;
using System.Data.SqlClient;

namespace TORDABEX.LPRExtended.Dashboard.Installer.Steps
{
    /// <summary>
    /// Creates the function the LPR extended dashboard reads for the occupancy of an enclosure: how many
    /// vehicles are inside at a given time, from the plates read by its entry and exit cameras.
    /// </summary>
    class CreateEnclosureOccupancyFunction : DatabaseStepBase
    {
        #region Scripts
        /// <summary>
        /// A plate counts as inside when its last reading up to @At, at the entry or the exit camera, was at
        /// the entry. Readings come from the active and inactive events, with the plate in ObjectValue and the
        /// camera in SourceName.
        /// </summary>
        public static string ScriptCreateFunction = @"CREATE OR ALTER FUNCTION [dbo].[EnclosureOccupancy](@EntrySource nvarchar(256), @ExitSource nvarchar(256), @At datetime)
                                                    RETURNS int
                                                    AS
                                                    BEGIN
                                                        RETURN (SELECT COUNT(*) FROM
                                                                (
                                                                    SELECT SourceName, ROW_NUMBER() OVER (PARTITION BY ObjectValue ORDER BY UtcCreated DESC) Latest
                                                                    FROM
                                                                    (
                                                                        SELECT ObjectValue, SourceName, UtcCreated FROM [Central].[Event_Active]
                                                                        UNION
                                                                        SELECT ObjectValue, SourceName, UtcCreated FROM [Central].[Event_Inactive]
                                                                    ) READINGS
                                                                    WHERE SourceName IN (@EntrySource, @ExitSource)
                                                                    AND ObjectValue IS NOT NULL
                                                                    AND UtcCreated <= @At
                                                                ) PLATES
                                                                WHERE Latest = 1 AND SourceName = @EntrySource)
                                                    END";
        #endregion

        /// <summary>
        /// Returns false, after logging, when the function can't be created.
        /// </summary>
        internal override bool Install()
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                }
                try
                {
                    ExecuteSQLScalar(ScriptCreateFunction, connection);
                }
                catch (Exception ex)
                {
                    Log(ex.Message);
                    return false;
                }
                finally
                {
                    if (connection != null && connection.State != System.Data.ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                }
            }
            return true;
        }
    }
}
