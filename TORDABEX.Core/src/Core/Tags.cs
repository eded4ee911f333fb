/*
 * Builds and edits space-separated tag strings, and holds fixed tag names: alarm-state tags taken
 * from Globals.EnumTag, plus a few literal labels.
 */
using TORDABEX.Core.Entities;
using System.Linq;
using TORDABEX.Common;
using Notifications = TORDABEX.Core.Entities.Notifications;

namespace TORDABEX.Core
{
    public static class Tags
    {
        public static string Set(params string[] tags)
        {
            return string.Join(" ", tags).Trim();
        }

        public static string Remove(string source, params string[] tags)
        {
            // Each trimmed tag is removed as a plain substring wherever it occurs, so "Alarm"
            // turns "AlarmNew x" into "New x". An empty or blank tag makes Replace throw
            // ArgumentException.
            foreach (string tag in tags) source = source.Replace(tag.Trim(), "").Replace("  ", " ").Trim();

            return source;
        }
        public static string AlarmNew = Globals.EnumTag(Notifications.AlarmState.AlarmNew);
        public static string AlarmInProgress = Globals.EnumTag(Notifications.AlarmState.InProgress);
        public static string AlarmSilenced = Globals.EnumTag(Notifications.AlarmState.NewSilenced);
        public static string AlarmDiscarded = Globals.EnumTag(Notifications.AlarmState.Discarded);
        public static string AlarmArchived = Globals.EnumTag(Notifications.AlarmState.Archived);
        public static string AlarmHistorified = Globals.EnumTag(Notifications.AlarmState.Historified);
        public static string AlarmUnattended = "Unattended";
        public static string ViderRender = "videorender";
        public static string Extralizer = "extralizer";
        public static string BotWorks = "BotWorks";

    }
}
