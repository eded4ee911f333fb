/*
 * Display view over one AlarmData built from a notification and set to the Archived state.
 * TreatedDate is the latest RecordDate among the notification's StateDatas, in local time. User,
 * protocol, reason, summary and observations come from the ProtocolResult whose local RecordDate
 * equals that time.
 */
using System;
using System.Linq;


using TORDABEX.Core.Entities.Notifications;

namespace TORDABEX.Core.Entities.Detached
{
	public class ArchivedAlarm : ICloneable
	{
		public DateTime ReceptionDate
		{
			get
			{
				return Alarm.ReceivedDateTime;
			}
		}

		public DateTime TreatedDate
		{
			get
			{
				// Max throws on an empty sequence, so TreatedDate, and every property read through
				// LastRecord, needs at least one state record.
				return Alarm.Notification.StateDatas.Select((ProtocolResult p) => p.RecordDate).Max().ToLocalTime();
			}
		}

		public string FacilityName
		{
			get
			{
				return Alarm.FacilityName;
			}
		}

		public string Event
		{
			get
			{
				return Alarm.Event;
			}
		}

		public string Device
		{
			get
			{
				return Alarm.Device + "[" + Alarm.SourceSystemIP + "]";
			}
		}

		public string User
		{
			get
			{
				return LastRecord.User;
			}
		}

		public string Protocol
		{
			get
			{
				return LastRecord.ProtocolName;
			}
		}

		public string Reason
		{
			get
			{
				return LastRecord.Reason;
			}
		}

		public string Summary
		{
			get
			{
				return LastRecord.StringedRecords;
			}
		}

		public string Observations
		{
			get
			{
				return LastRecord.Observations;
			}
		}

		private Notifications.AlarmData Alarm;

		private ProtocolResult LastRecord
		{
			get
			{
				// If two records share the latest time, the first one in list order is used.
				return Alarm.Notification.StateDatas.Where((ProtocolResult p) => p.RecordDate.ToLocalTime() == TreatedDate).FirstOrDefault();
			}
		}

		public ArchivedAlarm(NotificationBase notification)
		{
			Alarm = new Notifications.AlarmData(notification)
			{
				AlarmState = AlarmState.Archived
			};
		}

		public Notifications.AlarmData GetAlarm()
		{
			return Alarm;
		}

		public NotificationBase GetNotification()
		{
			return Alarm.Notification;
		}

		public object Clone()
		{
			// The copy is rebuilt through the constructor from the same notification, so it is
			// again set to Archived.
			return new ArchivedAlarm(GetNotification());
		}
	}
}
