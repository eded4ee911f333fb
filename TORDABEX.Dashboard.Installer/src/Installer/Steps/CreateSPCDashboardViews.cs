/*
 * Creates the three SPC dashboard views: zone inhibit durations, zone events and panel events, all
 * selected from DASHBOARD_EVENTS. Install runs the scripts in order on one connection through
 * CreateView. It returns false at the first failure and closes the connection either way.
 * InstallerHelper runs this step only after CreateIntrusionDashboardViews has built
 * DASHBOARD_EVENTS, without which every script here fails.
 */
using System;
using System.Data.SqlClient;
using TORDABEX.Maps.Service.Installer.Steps;

namespace TORDABEX.Dashboard.Installer.Steps
{
    internal class CreateSPCDashboardViews : DatabaseStepBase
    {
        internal override bool Install()
        {
            // Becomes true only when all three scripts succeed; each early return carries false.
            bool result = false;

            using (SqlConnection currentConnection = new SqlConnection(ConnectionString))
            {
                if (currentConnection != null && currentConnection.State == System.Data.ConnectionState.Closed)
                {
                    // Open is outside the try, so a connection failure propagates as an exception
                    // rather than false. The using block still disposes the connection.
                    currentConnection.Open();
                }

                try
                {
                    // Each CREATE OR ALTER VIEW is sent alone, as SQL Server requires for view
                    // creation, and a rerun replaces the existing view.
                    result = CreateView(currentConnection, ScriptZoneInhibitEventGraphView);

                    if(!result)
                    {
                        return result;
                    }

                    result = CreateView(currentConnection, ScriptZoneEventsGraphView);

                    if (!result)
                    {
                        return result;
                    }

                    result = CreateView(currentConnection, ScriptPanelEventsGraphView);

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
        /// and reported as false, so Install stops at that script.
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
        /// Pairs each Inhibida or Anulada SPC event with the earliest Reposo event from the same
        /// source at or after it, giving SEGUNDOS as the gap in seconds and CreateTime as the end.
        /// The UNION branch adds a current-UTC row per source, so an open inhibit is measured up to
        /// now. Because the join uses &lt;=, a Reposo with the same timestamp yields SEGUNDOS 0.
        /// Two inhibits before a single Reposo both pair with it. For example, Anulada at 08:00:00
        /// and Reposo at 08:01:00 give 60.
        /// </summary>
        public static string ScriptZoneInhibitEventGraphView = @"CREATE OR ALTER VIEW DASHBOARD_SPC_EVENTS_ZONE_INHIBIT
                                                                AS
                                                                SELECT TIPO, Source, ACTUAL_DATE, SIGUIENTE_DATE CreateTime, DATEDIFF(s, ACTUAL_DATE, SIGUIENTE_DATE) SEGUNDOS FROM 
                                                                (
	                                                                SELECT ACTUAL.Source, ACTUAL.CreateTime ACTUAL_DATE, MIN(SIGUIENTE.CreateTime) SIGUIENTE_DATE,
	                                                                CASE ACTUAL.Message 
		                                                                WHEN 'Zona - Inhibida' THEN 'Inhibida'
		                                                                WHEN 'Zona - Anulada' THEN 'Anulada'
	                                                                END TIPO
	                                                                FROM
	                                                                (
		                                                                SELECT Source, CreateTime, Message
		                                                                FROM DASHBOARD_EVENTS
		                                                                WHERE Type = 'SPC event'
		                                                                AND (Message = 'Zona - Inhibida' OR Message = 'Zona - Anulada')
	                                                                ) ACTUAL
	                                                                INNER JOIN
	                                                                (
		                                                                SELECT Source, CreateTime
		                                                                FROM DASHBOARD_EVENTS
		                                                                WHERE Type = 'SPC event'
		                                                                AND Message = 'Zona - Reposo'
		                                                                UNION
		                                                                SELECT Source, getutcdate() CreateTime
		                                                                FROM DASHBOARD_EVENTS
		                                                                WHERE Type = 'SPC event'
	                                                                ) SIGUIENTE
	                                                                ON SIGUIENTE.Source = ACTUAL.Source
	                                                                AND ACTUAL.CreateTime <= SIGUIENTE.CreateTime
	                                                                GROUP BY ACTUAL.Source, ACTUAL.CreateTime, ACTUAL.Message
                                                                ) DIFF;";

        /// <summary>
        /// Selects SPC events whose item type equals the fixed ObjectType value given here.
        /// Grouping by all three selected columns collapses duplicate rows.
        /// </summary>
        public static string ScriptZoneEventsGraphView = @"CREATE OR ALTER VIEW DASHBOARD_SPC_EVENTS_ZONE
                                                            AS
                                                            SELECT CreateTime, Source, Message FROM DASHBOARD_EVENTS
                                                            WHERE Type = 'SPC event' 
                                                            AND ObjectType = '00000016-2020-0006-0001-000000000003'
                                                            GROUP BY Source, Message, CreateTime";

        /// <summary>
        /// Uses the same query as the zone view except for the ObjectType value and the view name.
        /// </summary>
        public static string ScriptPanelEventsGraphView = @"CREATE OR ALTER VIEW DASHBOARD_SPC_EVENTS_PANEL
                                                                    AS
                                                                    SELECT CreateTime, Source, Message FROM DASHBOARD_EVENTS
                                                                    WHERE Type = 'SPC event' 
                                                                    AND ObjectType = '00000016-2020-0006-0001-000000000001'
                                                                    GROUP BY Source, Message, CreateTime";
    }
}
