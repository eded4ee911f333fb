/*
 * Creates twelve SQL Server views over the alarm, event and call-detail tables, running them one
 * at a time on one connection. The connection string is the static ConnectionString inherited from
 * DatabaseStepBase, which must be set before Install runs. Several views read from views created
 * earlier: the graph views read the call views, and the zone and panel views read
 * DASHBOARD_EVENTS. The order in Install follows these dependencies. CREATE OR ALTER lets a rerun
 * replace existing views instead of failing, and any SQL error is turned into a logged false
 * result.
 */
using System;
using System.Data.SqlClient;

namespace TORDABEX.Grandstream.Dashboard.Installer.Steps
{
    /// <summary>
    /// The database step that builds the dashboard's reporting views. It inherits the connection
    /// string and logging from DatabaseStepBase.
    /// </summary>
    class CreateDashboardViews : DatabaseStepBase
    {
        /// <summary>
        /// Maps columns of Central.Alarms to the dashboard's names: Alarm_T001_ID to Id, Timestamp
        /// to CreateTime, Touched to UpdateTime and SourceName to Source. Each other column keeps
        /// its name.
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
        /// Combines active and inactive events. UNION removes rows that are identical in both
        /// tables. The inner join to Central.items drops any event whose ObjectId has no matching
        /// item, and supplies that item's Type as ObjectType, which the zone and panel views filter
        /// on.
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

        /// <summary>
        /// Gives one row per main record (subcdr = 0) of a call whose id has at least one answered
        /// DIAL, PAGE or CALLFORWARD row. The subquery uses only ANSWERED rows: it takes the
        /// earliest start and earliest answer, and their difference in seconds becomes duration.
        /// For example, a start of 10:00:00 and an answer of 10:00:12 give 12. A call with no
        /// answered row has no subquery row, so the inner join drops it. A duration of 0 or less is
        /// filtered out at the end.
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
        /// Same shape and filter as the attend-time view, but the subquery aggregates every row of
        /// the call id, whatever its disposition. Duration is the largest stored duration value
        /// rather than a computed difference, so this view measures call length rather than time to
        /// answer.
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
        /// The complement of the answered views. It keeps main records whose call id has no
        /// answered DIAL, PAGE, CALLFORWARD or VM row. Including VM means a call picked up by
        /// voicemail is not counted here.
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
        /// Keeps main records whose call id has an answered VM row. The aggregates match those of
        /// the call-duration view.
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
        /// Stacks the attend-time and call-duration rows, each under a fixed TYPE label, so one
        /// chart can plot both series from a single source. Because this is UNION rather than UNION
        /// ALL, fully identical rows collapse into one.
        /// </summary>
        public static string ScriptCreateCallsDurationGraphView = @"CREATE OR ALTER VIEW DASHBOARD_CALLS_GRAPH_DURATION
                                                                        AS
                                                                        SELECT 'Tiempo en atender' TYPE, id, start, duration FROM DASHBOARD_ATTEND_TIME 
                                                                        UNION
                                                                        SELECT 'Duración de la llamada' TYPE, id, start, duration FROM DASHBOARD_CALL_DURATION";

        /// <summary>
        /// Counts calls per calendar day for the answered, unanswered and voicemail views, each
        /// under its own TYPE label. CONVERT(date, start) drops the time, so calls at 09:00 and
        /// 17:30 on the same day give one row with a count of 2.
        /// </summary>
        public static string ScriptCreateCallsCountGraphView = @"CREATE OR ALTER VIEW DASHBOARD_CALLS_GRAPH_COUNT
                                                                AS
                                                                SELECT 'Llamadas atendidas' TYPE, CONVERT(date, start) start, count(id) count FROM DASHBOARD_CALL_DURATION GROUP BY CONVERT(date, start)
                                                                UNION 
                                                                SELECT 'Llamadas no atendidas' TYPE, CONVERT(date, start) start, count(id) count FROM DASHBOARD_UNATTENDED_CALL GROUP BY CONVERT(date, start)
                                                                UNION
                                                                SELECT 'Llamadas atendidas por contestador' TYPE, CONVERT(date, start) start, count(id) count FROM DASHBOARD_CALL_VM GROUP BY CONVERT(date, start)";

        /// <summary>
        /// Each row sums the day's count of its TYPE from the count view. A day of today also
        /// appears in all three groups, since the 7- and 30-day windows include today.
        /// </summary>
        public static string ScriptCreateCallsDatesGraphView = @"CREATE OR ALTER VIEW DASHBOARD_CALLS_GRAPH_DATES
                                                                AS
                                                                SELECT 'Hoy' [GROUP], TYPE, CONVERT(date, start) start, sum(count) count FROM DASHBOARD_CALLS_GRAPH_COUNT WHERE convert(date, start) = convert(date, getdate()) GROUP BY CONVERT(date, start), TYPE
                                                                UNION
                                                                SELECT 'Ultimos 7 dias' [GROUP], TYPE, CONVERT(date, start) start, sum(count) count FROM DASHBOARD_CALLS_GRAPH_COUNT CG WHERE convert(date, start) >= DATEADD(DD, -7, convert(date, getdate())) GROUP BY CONVERT(date, start), TYPE
                                                                UNION
                                                                SELECT 'Ultimos 30 dias' [GROUP], TYPE, CONVERT(date, start) start, sum(count) count FROM DASHBOARD_CALLS_GRAPH_COUNT CG WHERE convert(date, start) >= DATEADD(DD, -30, convert(date, getdate())) GROUP BY CONVERT(date, start), TYPE";

        /// <summary>
        /// Pairs each 'Zone bypass' SPC event with the earliest 'Zone unset' event from the same
        /// Source at or after it, and reports the gap in seconds. For example, a bypass at 08:00:00
        /// with unsets at 08:05:30 and 09:00:00 pairs with 08:05:30 and gives 330. The inner join
        /// drops a bypass with no later unset. Two bypasses before one unset both pair with that
        /// same unset. CreateTime here holds the unset time.
        /// </summary>
        public static string ScriptZoneInhibitEventGraphView = @"CREATE OR ALTER VIEW DASHBOARD_EVENTS_ZONE_INHIBIT
                                                                    AS
                                                                    SELECT Source, ACTUAL_DATE, SIGUIENTE_DATE CreateTime, DATEDIFF(s, ACTUAL_DATE, SIGUIENTE_DATE) SEGUNDOS FROM 
                                                                    (
	                                                                    SELECT ACTUAL.Source, ACTUAL.CreateTime ACTUAL_DATE, MIN(SIGUIENTE.CreateTime) SIGUIENTE_DATE
	                                                                    FROM
	                                                                    (
		                                                                    SELECT Source, CreateTime
		                                                                    FROM DASHBOARD_EVENTS 
		                                                                    WHERE Type = 'SPC event'
		                                                                    AND Message = 'Zone bypass'
	                                                                    ) ACTUAL
	                                                                    INNER JOIN
	                                                                    (
		                                                                    SELECT Source, CreateTime
		                                                                    FROM DASHBOARD_EVENTS 
		                                                                    WHERE Type = 'SPC event'
		                                                                    AND Message = 'Zone unset'
	                                                                    ) SIGUIENTE
	                                                                    ON SIGUIENTE.Source = ACTUAL.Source
	                                                                    AND ACTUAL.CreateTime <= SIGUIENTE.CreateTime
	                                                                    GROUP BY ACTUAL.Source, ACTUAL.CreateTime
                                                                    ) DIFF;";

        /// <summary>
        /// Keeps SPC events whose item type equals one fixed type id. Grouping by all three
        /// selected columns works like DISTINCT, so identical rows with the same time, source and
        /// message collapse into one.
        /// </summary>
        public static string ScriptZoneEventsGraphView = @"CREATE OR ALTER VIEW DASHBOARD_EVENTS_ZONE
                                                            AS
                                                            SELECT CreateTime, Source, Message FROM DASHBOARD_EVENTS
                                                            WHERE Type = 'SPC event' 
                                                            AND ObjectType = '00000016-2020-0006-0001-000000000003'
                                                            GROUP BY Source, Message, CreateTime";

        /// <summary>
        /// Same as the zone view, but filtered on a different fixed item type id.
        /// </summary>
        public static string ScriptPanelEventsGraphView = @"CREATE OR ALTER VIEW DASHBOARD_EVENTS_PANEL
                                                                    AS
                                                                    SELECT CreateTime, Source, Message FROM DASHBOARD_EVENTS
                                                                    WHERE Type = 'SPC event' 
                                                                    AND ObjectType = '00000016-2020-0006-0001-000000000001'
                                                                    GROUP BY Source, Message, CreateTime";

        /// <summary>
        /// Returns true on success. The first view that fails stops the
        /// run and returns false. Views created before the failure stay in the database.
        /// </summary>
        internal override bool Install()
        {
            // The result starts as false and is overwritten by each view. If all twelve succeed,
            // it ends as true from the last call.
            bool result = false;

            using (SqlConnection currentConnection = new SqlConnection(ConnectionString))
            {
                // A new SqlConnection is always Closed, so Open always runs. Open sits outside the
                // try, and any exception it throws, such as an unreachable server, propagates to
                // the caller instead of becoming false.
                if (currentConnection != null && currentConnection.State == System.Data.ConnectionState.Closed)
                {
                    currentConnection.Open();
                }

                try
                {
                    // The base views must come first, because later views select from them.
                    result = CreateView(currentConnection, ScriptAlarmsView);
                    if (!result)
                    {
                        return result;
                    }

                    // DASHBOARD_EVENTS must exist before the zone-inhibit, zone and panel views,
                    // which all read from it.
                    result = CreateView(currentConnection, ScriptEventsView);
                    if (!result)
                    {
                        return result;
                    }

                    // The attend-time, duration, unattended and voicemail views must all exist
                    // before the two graph views below that union them.
                    result = CreateView(currentConnection, ScriptCreateAttendTimeView);
                    if (!result)
                    {
                        return result;
                    }

                    result = CreateView(currentConnection, ScriptCreateCallDurationView);
                    if (!result)
                    {
                        return result;
                    }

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

                    // This graph view reads DASHBOARD_ATTEND_TIME and DASHBOARD_CALL_DURATION,
                    // both created above.
                    result = CreateView(currentConnection, ScriptCreateCallsDurationGraphView);
                    if (!result)
                    {
                        return result;
                    }

                    // This view reads the duration, unattended and voicemail views, so it must
                    // follow all three.
                    result = CreateView(currentConnection, ScriptCreateCallsCountGraphView);
                    if (!result)
                    {
                        return result;
                    }

                    // This view reads DASHBOARD_CALLS_GRAPH_COUNT, so it must come after it.
                    result = CreateView(currentConnection, ScriptCreateCallsDatesGraphView);
                    if (!result)
                    {
                        return result;
                    }

                    result = CreateView(currentConnection, ScriptZoneInhibitEventGraphView);
                    if (!result)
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
                    // The finally block closes the connection on every exit path: after an early
                    // false return, after all twelve views, or when an exception is thrown.
                    if (currentConnection != null && currentConnection.State != System.Data.ConnectionState.Closed)
                    {
                        currentConnection.Close();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sends one script as its own command. CREATE VIEW has to be the only statement in its
        /// batch, which is why each view is a separate call. The scalar result is discarded. Any
        /// exception is logged through the base Log helper and reported as false, so SQL errors
        /// don't reach the caller.
        /// </summary>
        public static bool CreateView(SqlConnection currentConnection, string script)
        {
            try
            {
                using (var cmd = new SqlCommand(script, currentConnection))
                {
                    cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                return false;
            }

            return true;
        }
    }
}
