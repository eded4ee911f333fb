/*
 * Creates the Grandstream call dashboard views over the CallDetailRecord table in a fixed order.
 * Install opens one connection and passes each script to CreateView, stopping at the first
 * failure. The first four scripts build per-call views from the detail rows. The last three build
 * graph views on top of those, so a script can only succeed once every view it selects from
 * already exists. CREATE OR ALTER lets a rerun replace the views in place.
 */
using System;
using System.Data.SqlClient;
using TORDABEX.Maps.Service.Installer.Steps;

namespace TORDABEX.Dashboard.Installer.Steps
{
    internal class CreateGrandstreamDashboardViews : DatabaseStepBase
    {
        internal override bool Install()
        {
            // Stays false if the first script fails and is returned unchanged by each early exit;
            // it ends true only when all seven succeed.
            bool result = false;

            using (SqlConnection currentConnection = new SqlConnection(ConnectionString))
            {
                if (currentConnection != null && currentConnection.State == System.Data.ConnectionState.Closed)
                {
                    // An exception from Open is outside the try, so it propagates to
                    // InstallerHelper instead of becoming false. The using block still disposes
                    // the connection.
                    currentConnection.Open();
                }

                try
                {
                    // Must precede the duration graph script, which selects from
                    // DASHBOARD_ATTEND_TIME.
                    result = CreateView(currentConnection, ScriptCreateAttendTimeView);

                    if (!result)
                    {
                        return result;
                    }

                    // DASHBOARD_CALL_DURATION feeds both the duration graph and the count graph.
                    result = CreateView(currentConnection, ScriptCreateCallDurationView);

                    if (!result)
                    {
                        return result;
                    }

                    // The unattended and voicemail views must both exist before the count graph
                    // script below.
                    result = CreateView(currentConnection, ScriptCreateUnattendedCallsView);

                    if (!result)
                    {
                        return result;
                    }

                    result = CreateView(currentConnection, ScriptCreateVoiceMailCallsView);

                    if (!result)
                    {
                        return result;
                    }

                    // From here on, every script selects from views created earlier in this
                    // method.
                    result = CreateView(currentConnection, ScriptCreateCallsDurationGraphView);

                    if (!result)
                    {
                        return result;
                    }

                    result = CreateView(currentConnection, ScriptCreateCallsCountGraphView);

                    if (!result)
                    {
                        return result;
                    }



                    // Runs last because it selects from DASHBOARD_CALLS_GRAPH_COUNT.
                    result = CreateView(currentConnection, ScriptCreateCallsDatesGraphView);

                    if (!result)
                    {
                        return result;
                    }


                }
                finally
                {
                    // Runs on every exit, including the early returns.
                    if(currentConnection != null && currentConnection.State != System.Data.ConnectionState.Closed)
                    {
                        currentConnection.Close();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Executes one script on the open connection. Any exception is passed to the base class
        /// Log and reported as false, which Install treats as a stop signal.
        /// </summary>
        public static bool CreateView(SqlConnection currentConnection, string script)
        {
            try
            {
                // Each view is sent as its own command because SQL Server requires CREATE VIEW to
                // be alone in its batch.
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
        /// Gives the time to answer per call. A call can span several CallDetailRecord rows sharing
        /// one id. The subquery folds the ANSWERED rows into one, with duration equal to the
        /// seconds from the earliest start to the earliest answer. The outer query takes src and
        /// dst from the subcdr = 0 row, keeps only calls with an answered DIAL, PAGE or CALLFORWARD
        /// row, and drops zero waits. For example, start 10:00:00 and answer 10:00:12 give duration
        /// 12.
        /// </summary>
        public static string ScriptCreateAttendTimeView = @"CREATE OR ALTER VIEW DASHBOARD_ATTEND_TIME
                                                        AS
                                                        SELECT 
														CDR1.id,
	                                                        CDR1.src,
	                                                        CDR1.dst,
	                                                        CDR2.start,
	                                                        CDR2.answer,
	                                                        CDR2.[end],
	                                                        CDR2.duration
                                                        FROM CallDetailRecord CDR1
                                                        INNER JOIN 
                                                        (
	                                                        SELECT id, MIN(start) start, MIN(answer) answer, MAX([end]) [end], DATEDIFF(s, MIN(start), MIN(answer)) duration FROM CallDetailRecord
															WHERE disposition = 'ANSWERED'
	                                                        GROUP BY id
                                                        ) CDR2
                                                        ON CDR1.id = CDR2.id
                                                        WHERE CDR1.subcdr = 0
                                                        AND EXISTS (SELECT 1 FROM CallDetailRecord WHERE id = CDR1.id AND action_type IN ('DIAL', 'PAGE', 'CALLFORWARD') AND disposition = 'ANSWERED')
                                                        AND CDR2.duration > 0";

        /// <summary>
        /// Has the same per-call shape, but aggregates over every row of the call, and duration is
        /// the largest duration value among them. For example, rows with durations 5 and 47 give
        /// 47. A call qualifies when it has an answered DIAL, PAGE or CALLFORWARD row.
        /// </summary>
        public static string ScriptCreateCallDurationView = @"CREATE OR ALTER VIEW DASHBOARD_CALL_DURATION
                                                                AS
                                                                SELECT 
	                                                                CDR1.id,
	                                                                CDR1.src,
	                                                                CDR1.dst,
	                                                                CDR2.start,
	                                                                CDR2.answer,
	                                                                CDR2.[end],
	                                                                CDR2.duration
                                                                FROM CallDetailRecord CDR1
                                                                INNER JOIN 
                                                                (
	                                                                SELECT id, MIN(start) start, MIN(answer) answer, MAX([end]) [end], MAX(duration) duration FROM CallDetailRecord
	                                                                GROUP BY id
                                                                ) CDR2
                                                                ON CDR1.id = CDR2.id
                                                                WHERE CDR1.subcdr = 0
                                                                AND EXISTS (SELECT 1 FROM CallDetailRecord WHERE id = CDR1.id AND action_type IN ('DIAL', 'PAGE', 'CALLFORWARD') AND disposition = 'ANSWERED')";

        /// <summary>
        /// Lists calls that have a subcdr = 0 row but no answered DIAL, PAGE, CALLFORWARD or VM
        /// row. A call answered only by VM is therefore not counted here; it appears in
        /// DASHBOARD_CALL_VM.
        /// </summary>
        public static string ScriptCreateUnattendedCallsView = @"CREATE OR ALTER VIEW DASHBOARD_UNATTENDED_CALL
                                                                    AS
                                                                    SELECT 
	                                                                    CDR1.id,
	                                                                    CDR1.src,
	                                                                    CDR1.dst,
	                                                                    CDR2.start,
	                                                                    CDR2.answer,
	                                                                    CDR2.[end],
	                                                                    CDR2.duration
                                                                    FROM CallDetailRecord CDR1
                                                                    INNER JOIN 
                                                                    (
	                                                                    SELECT id, MIN(start) start, MIN(answer) answer, MAX([end]) [end], MAX(duration) duration FROM CallDetailRecord
	                                                                    GROUP BY id
                                                                    ) CDR2
                                                                    ON CDR1.id = CDR2.id
                                                                    WHERE CDR1.subcdr = 0
                                                                    AND NOT EXISTS (SELECT 1 FROM CallDetailRecord WHERE id = CDR1.id AND action_type IN ('DIAL', 'PAGE', 'CALLFORWARD', 'VM') AND disposition = 'ANSWERED')";

        /// <summary>
        /// Lists calls with an answered VM row. A call that also has an answered DIAL row appears
        /// both here and in DASHBOARD_CALL_DURATION, so it is counted in both graph categories.
        /// </summary>
        public static string ScriptCreateVoiceMailCallsView = @"CREATE OR ALTER VIEW DASHBOARD_CALL_VM
                                                                    AS
                                                                    SELECT 
	                                                                    CDR1.id,
	                                                                    CDR1.src,
	                                                                    CDR1.dst,
	                                                                    CDR2.start,
	                                                                    CDR2.answer,
	                                                                    CDR2.[end],
	                                                                    CDR2.duration
                                                                    FROM CallDetailRecord CDR1
                                                                    INNER JOIN 
                                                                    (
	                                                                    SELECT id, MIN(start) start, MIN(answer) answer, MAX([end]) [end], MAX(duration) duration FROM CallDetailRecord
	                                                                    GROUP BY id
                                                                    ) CDR2
                                                                    ON CDR1.id = CDR2.id
                                                                    WHERE CDR1.subcdr = 0
                                                                    AND EXISTS (SELECT 1 FROM CallDetailRecord WHERE id = CDR1.id AND action_type IN ('VM') AND disposition = 'ANSWERED')";

        /// <summary>
        /// Stacks wait times and call durations under two fixed labels for one chart. UNION drops
        /// any rows identical in all four columns.
        /// </summary>
        public static string ScriptCreateCallsDurationGraphView = @"CREATE OR ALTER VIEW DASHBOARD_CALLS_GRAPH_DURATION
                                                                        AS
                                                                        SELECT 'Tiempo en atender' TYPE, id, start, duration FROM DASHBOARD_ATTEND_TIME 
                                                                        UNION
                                                                        SELECT 'Duración de la llamada' TYPE, id, start, duration FROM DASHBOARD_CALL_DURATION";

        /// <summary>
        /// Counts calls per calendar day of start, per category. For example, three answered calls
        /// on one day give one row for that day with count 3. The labels differ per branch, so
        /// UNION never merges rows from different categories.
        /// </summary>
        public static string ScriptCreateCallsCountGraphView = @"CREATE OR ALTER VIEW DASHBOARD_CALLS_GRAPH_COUNT
                                                                AS
                                                                SELECT 'Llamadas atendidas' TYPE, CONVERT(date, start) start, count(id) count FROM DASHBOARD_CALL_DURATION GROUP BY CONVERT(date, start)
                                                                UNION 
                                                                SELECT 'Llamadas no atendidas' TYPE, CONVERT(date, start) start, count(id) count FROM DASHBOARD_UNATTENDED_CALL GROUP BY CONVERT(date, start)
                                                                UNION
                                                                SELECT 'Llamadas atendidas por contestador' TYPE, CONVERT(date, start) start, count(id) count FROM DASHBOARD_CALL_VM GROUP BY CONVERT(date, start)";

        /// <summary>
        /// Builds three overlapping buckets from the daily counts, using the server's local date
        /// from getdate(): today, the last 7 days and the last 30 days. Each bucket is still split
        /// by day and TYPE. DATEADD(DD, -7, today) includes that boundary day, so the 7-day group
        /// covers 8 calendar dates counting today. A day three days back appears in both the 7-day
        /// and 30-day groups, and today's rows appear in all three.
        /// </summary>
        public static string ScriptCreateCallsDatesGraphView = @"CREATE OR ALTER VIEW DASHBOARD_CALLS_GRAPH_DATES
                                                                AS
                                                                SELECT 'Hoy' [GROUP], TYPE, CONVERT(date, start) start, sum(count) count FROM DASHBOARD_CALLS_GRAPH_COUNT WHERE convert(date, start) = convert(date, getdate()) GROUP BY CONVERT(date, start), TYPE
                                                                UNION
                                                                SELECT 'Ultimos 7 dias' [GROUP], TYPE, CONVERT(date, start) start, sum(count) count FROM DASHBOARD_CALLS_GRAPH_COUNT CG WHERE convert(date, start) >= DATEADD(DD, -7, convert(date, getdate())) GROUP BY CONVERT(date, start), TYPE
                                                                UNION
                                                                SELECT 'Ultimos 30 dias' [GROUP], TYPE, CONVERT(date, start) start, sum(count) count FROM DASHBOARD_CALLS_GRAPH_COUNT CG WHERE convert(date, start) >= DATEADD(DD, -30, convert(date, getdate())) GROUP BY CONVERT(date, start), TYPE";
    }
}
