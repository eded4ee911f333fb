/*
 * Creates the two base dashboard views that the SPC and Galaxy view steps read from:
 * DASHBOARD_ALARMS over Central.Alarms and DASHBOARD_EVENTS over the active and inactive event
 * tables. Install opens one connection and runs the alarm script, then the event script, through
 * CreateView. It returns false at the first failure and closes the connection either way.
 * InstallerHelper runs this step before the SPC and Galaxy steps because their views select from
 * DASHBOARD_EVENTS.
 */
using System;
using System.Data.SqlClient;
using TORDABEX.Maps.Service.Installer.Steps;

namespace TORDABEX.Dashboard.Installer.Steps
{
    internal class CreateIntrusionDashboardViews : DatabaseStepBase
    {
        internal override bool Install()
        {
            // True only if both scripts succeed; an early return carries false.
            bool result = false;

            using (SqlConnection currentConnection = new SqlConnection(ConnectionString))
            {
                if (currentConnection != null && currentConnection.State == System.Data.ConnectionState.Closed)
                {
                    // A failure to open is outside the try and escapes as an exception, not as
                    // false. The using block still disposes the connection.
                    currentConnection.Open();
                }

                try
                {
                    // CREATE VIEW must be alone in its batch in SQL Server, so each view is run as
                    // a separate command. CREATE OR ALTER lets a reinstall overwrite the view.
                    result = CreateView(currentConnection, ScriptAlarmsView);

                    if (!result)
                    {
                        return result;
                    }

                    // If this script fails, the later SPC and Galaxy scripts cannot be created,
                    // because they select from DASHBOARD_EVENTS.
                    result = CreateView(currentConnection, ScriptEventsView);

                    if (!result)
                    {
                        return result;
                    }
                }
                finally
                {
                    // Runs on every exit, including the early returns.
                    if (currentConnection != null && currentConnection.State != System.Data.ConnectionState.Closed)
                    {
                        currentConnection.Close();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs one script on the open connection. Any exception is passed to the base class Log
        /// and turned into false, so Install stops without throwing.
        /// </summary>
        public static bool CreateView(SqlConnection currentConnection, string script)
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand(script, currentConnection))
                {
                    cmd.ExecuteScalar();
                }
            }
            catch (Exception error)
            {
                Log(error.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renames Central.Alarms columns to the dashboard's names without filtering any rows; for
        /// example, Timestamp becomes CreateTime and SourceName becomes Source.
        /// </summary>
        public static string ScriptAlarmsView = @"CREATE OR ALTER VIEW DASHBOARD_ALARMS
                                                    AS 
                                                    SELECT 
	                                                    Alarm_T001_ID Id, 
	                                                    Timestamp CreateTime, 
	                                                    Touched UpdateTime,
	                                                    Priority Priority, 
	                                                    State State, 
	                                                    StateName,
	                                                    Name Name, 
	                                                    Type Type, 
	                                                    message Message, 
	                                                    CustomTag CustomTag, 
	                                                    SourceName Source 
                                                    FROM Central.Alarms;";

        /// <summary>
        /// Merges active and inactive events; UNION removes rows identical in every selected
        /// column. The inner join on Central.items adds the item Type as ObjectType, which the SPC
        /// and Galaxy views filter on, and leaves out any event whose ObjectId has no matching
        /// item. UtcCreated is exposed as CreateTime, so these times are UTC, matching the
        /// getutcdate() rows in the zone inhibit views.
        /// </summary>
        public static string ScriptEventsView = @"CREATE OR ALTER VIEW DASHBOARD_EVENTS
                                                    AS  
                                                    SELECT 
	                                                    ot.Id, 
	                                                    ot.UtcCreated CreateTime, 
	                                                    ot.Name, 
	                                                    ot.Type, 
	                                                    ot.Message, 
	                                                    ot.CustomTag, 
	                                                    ot.SourceName Source, --VendorName, RuleType, ObjectValue, ObjectData
	                                                    ObjectId,
	                                                    i.Type ObjectType
                                                    FROM (
		                                                    SELECT Id, UniqueId, ObjectId, CameraId, MessageId, UtcCreated, Name, Type, 
				                                                    Message, CustomTag, SourceName, VendorName, RuleType, ObjectValue--, ObjectData
		                                                    FROM [Central].[Event_Active] e1
		                                                    --WHERE UtcExpires > GETUTCDATE()
		                                                    UNION
		                                                    SELECT Id, UniqueId, ObjectId, CameraId, MessageId, UtcCreated, Name, Type, 
				                                                    Message, CustomTag, SourceName, VendorName, RuleType, ObjectValue--, ObjectData
		                                                    FROM [Central].[Event_Inactive] e2
		                                                    --WHERE UtcExpires > GETUTCDATE()
	                                                    ) ot
                                                    INNER JOIN [Central].[items] i
                                                    on i.ID = ot.ObjectId;";
    }
}
