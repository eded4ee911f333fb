// Stand-in for the video-management SDK's environment (the SDK is not served): the server's log and
// its message intake. Whatever a plug-in logs or sends is written to the console so that a run can be
// read; alarms are kept in the server's alarm list.
using System;
using System.Linq;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        /// <summary>The site this process is connected to.</summary>
        public FQID MasterSite { get; } = new FQID(new ServerId("http://127.0.0.1/"), Guid.Empty, Guid.Empty);

        public void Log(bool isError, string source, string message)
        {
            Console.WriteLine($"[{(isError ? "error" : "log")}] {source}: {message}");
        }

        /// <summary>Hands a message to the server: new events are shown, new alarms enter the alarm list.</summary>
        public void SendMessage(Message message)
        {
            if (message.MessageId == MessageId.Server.NewEventCommand && message.Data is AnalyticsEvent analyticsEvent)
            {
                Console.WriteLine("[event] " + Describe(analyticsEvent.EventHeader));
            }
            else if (message.MessageId == MessageId.Server.NewAlarmCommand && message.Data is Alarm alarm)
            {
                AlarmClient.Instance.Add(alarm);
                var cameras = alarm.ReferenceList.Select(r => r.FQID == null ? "(none)" : Configuration.Instance.GetItem(r.FQID.ObjectId, r.FQID.Kind)?.Name ?? r.FQID.ObjectId.ToString());
                Console.WriteLine($"[alarm] {alarm.EventHeader.ID} {Describe(alarm.EventHeader)} cameras [{string.Join(", ", cameras)}]");
            }
            else
            {
                Console.WriteLine($"[message] {message.MessageId} {message.Data}");
            }
        }

        private static string Describe(EventHeader header)
        {
            return $"'{header.Message}' from '{header.Source?.Name}' ({header.Source?.FQID?.ObjectId}) type '{header.Type}' tag '{header.CustomTag}'";
        }
    }
}
