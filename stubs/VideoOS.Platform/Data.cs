// Stand-in for the video-management SDK's event and alarm data (the SDK is not served): what the
// plug-ins fill in and send to the server, and what the server tells of a changed alarm.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public FQID FQID { get; set; }

        public string Name { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Class { get; set; }

        public string Type { get; set; }

        public DateTime Timestamp { get; set; }

        public string Message { get; set; }

        public EventSource Source { get; set; }

        public string CustomTag { get; set; }
    }

    public class AnalyticsEvent
    {
        public EventHeader EventHeader { get; set; }

        public string Description { get; set; }
    }

    /// <summary>A related item shown with an alarm, such as a camera.</summary>
    public class Reference
    {
        public FQID FQID { get; set; }
    }

    public class ReferenceList : List<Reference>
    {
    }

    public class Alarm
    {
        public EventHeader EventHeader { get; set; }

        public ReferenceList ReferenceList { get; set; } = new ReferenceList();
    }

    /// <summary>Data of the server's indication that an alarm changed.</summary>
    public class ChangedAlarmData
    {
        public Guid AlarmId { get; set; }

        public override string ToString()
        {
            return "alarm " + AlarmId;
        }
    }
}
