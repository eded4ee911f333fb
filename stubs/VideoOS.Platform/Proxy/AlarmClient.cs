// Stand-in for the video-management server's alarm list (the SDK and server are not served): the
// alarms the plug-ins raised with their state; an operator closes them, and the server then
// indicates the change to the plug-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform.Proxy.Alarm
{
    public class AlarmLine
    {
        /// <summary>State of an alarm that has just been raised.</summary>
        public const ushort New = 1;

        /// <summary>State of an alarm that an operator closed.</summary>
        public const ushort Closed = 11;

        public Guid Id { get; set; }

        /// <summary>ObjectId of the item the alarm was raised on.</summary>
        public Guid SourceId { get; set; }

        public string Message { get; set; }

        public ushort State { get; set; }
    }

    public class AlarmClient
    {
        public static AlarmClient Instance { get; } = new AlarmClient();

        private readonly List<AlarmLine> lines = new List<AlarmLine>();

        public List<AlarmLine> GetAlarmLines()
        {
            lock (lines) return lines.ToList();
        }

        /// <summary>Closes the alarm and indicates the change; false when there is no such alarm.</summary>
        public bool CloseAlarm(Guid alarmId)
        {
            AlarmLine line;
            lock (lines)
            {
                line = lines.FirstOrDefault(l => l.Id == alarmId);
                if (line == null) return false;
                line.State = AlarmLine.Closed;
            }
            MessageCommunicationManager.Indicate(new Message(MessageId.Server.ChangedAlarmIndication)
            {
                Data = new Data.ChangedAlarmData { AlarmId = alarmId },
                Reason = "Closed"
            }, EnvironmentManager.Instance.MasterSite);
            return true;
        }

        internal void Add(Data.Alarm alarm)
        {
            lock (lines)
            {
                lines.Add(new AlarmLine { Id = alarm.EventHeader.ID, SourceId = alarm.EventHeader.Source.FQID.ObjectId, Message = alarm.EventHeader.Message, State = AlarmLine.New });
            }
        }
    }
}
