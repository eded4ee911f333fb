/*
 * Checks the alarm views built over a NotificationBase: how AlarmData names the device and event
 * through its static lookup tables, how it finds video and photo files, and how ArchivedAlarm
 * shows the latest handling record. The Notification helper builds each test's input, with the
 * same message in its extended data every time.
 */
using System;
using System.IO;
using TORDABEX.Core.Entities;
using TORDABEX.Core.Entities.Detached;
using TORDABEX.Core.Entities.Notifications;
using Xunit;

namespace TORDABEX.Tests.Core
{
    public class AlarmTests
    {
        private static NotificationBase Notification(string facility, int device = 7, int eventId = 3)
        {
            var notification = new NotificationBase
            {
                Id = Guid.NewGuid(),
                Facility = facility,
                DeviceId = device,
                EventId = eventId,
                Priority = 2,
                SourceSystemIP = "127.0.0.1",
                EventDate = DateTime.UtcNow.AddMinutes(-5),
                ReceivedDateTime = new DateTime(2024, 2, 1, 8, 0, 0, DateTimeKind.Utc)
            };
            notification.ExtendedData.Set("message", "Door forced");
            return notification;
        }

        [Fact]
        public void AlarmDataNamesDeviceAndEventThroughTheLookupTables()
        {
            // A facility name unique to this test keeps these keys apart from anything else in the
            // static tables.
            string facility = "North-" + Guid.NewGuid().ToString("N");
            AlarmData.Devices[facility + "|7"] = "Main door";
            // The * key gives device 8 a name in any facility. No event fallback is set, so event
            // 4 shows its raw facility|4 key.
            AlarmData.Devices["*|8"] = "Any gate";
            AlarmData.AlarmEvents[facility + "|3"] = "Forced";
            var alarm = new AlarmData(Notification(facility)) { AlarmState = AlarmState.AlarmNew };
            var fallback = new AlarmData(Notification(facility, 8, 4));
            // With a null facility, the device's key is shown with TORDABEX in place of the
            // facility.
            var unnamed = new AlarmData(Notification(null, 99));

            Assert.Equal("Main door", alarm.Device);
            Assert.Equal("Forced", alarm.Event);
            Assert.Equal("Any gate", fallback.Device);
            Assert.Equal(facility + "|4", fallback.Event);
            Assert.Equal("TORDABEX|99", unnamed.Device);
            Assert.Equal("Door forced", alarm.Message);
            Assert.Equal(2, alarm.Priority);
            // ReceivedDateTime is shown in local time, converted from the UTC value the
            // notification holds.
            Assert.Equal(new DateTime(2024, 2, 1, 8, 0, 0, DateTimeKind.Utc).ToLocalTime(), alarm.ReceivedDateTime);
            alarm.InProgressUser = "ana";
            Assert.Equal("ana", alarm.InProgressUser);
            // An AlarmData built without a notification reports a priority of -1.
            Assert.Equal(-1, new AlarmData(null).Priority);
        }

        [Fact]
        public void VideoAndPhotoAreFoundBesideTheNotificationAndVideoIsCheckedOnce()
        {
            NotificationBase notification = Notification("South");
            var alarm = new AlarmData(notification);
            // The expected video file is the notification's VideoFile path with .mp4 added.
            string video = notification.VideoFile + ".mp4";

            // While the video file is missing the notification must retry; MustRetry turns false
            // once the file exists.
            Assert.True(notification.MustRetry);
            Assert.False(alarm.HasPhoto);
            // HasPhoto follows ImageId, so it changes on the same AlarmData without building a new
            // one.
            notification.ImageId = 12;
            Assert.True(alarm.HasPhoto);
            File.WriteAllText(video, "");
            try
            {
                Assert.False(notification.MustRetry);
                Assert.True(alarm.HasVideo);
                Assert.True(new AlarmData(notification).HasVideo);
            }
            finally
            {
                File.Delete(video);
            }
            Assert.True(alarm.HasVideo);                                  // cached
            // The first AlarmData still reports a video after the file was deleted, while a new
            // one sees that it is gone.
            Assert.False(new AlarmData(notification).HasVideo);
        }

        [Fact]
        public void ArchivedAlarmShowsItsLatestHandlingRecord()
        {
            NotificationBase notification = Notification("East");
            var early = new DateTime(2024, 3, 1, 9, 0, 0, DateTimeKind.Utc);
            notification.StateDatas.Add(new ProtocolResult { RecordDate = early, User = "ana", ProtocolName = "General", Reason = "first" });
            notification.StateDatas.Add(new ProtocolResult { RecordDate = early.AddHours(1), User = "luis", ProtocolName = "General", Reason = "closed", Observations = "ok" });
            var archived = new ArchivedAlarm(notification);

            // The later of the two records, one hour after the first, supplies the date, user,
            // reason and observations.
            Assert.Equal(early.AddHours(1).ToLocalTime(), archived.TreatedDate);
            Assert.Equal("luis", archived.User);
            Assert.Equal("closed", archived.Reason);
            Assert.Equal("ok", archived.Observations);
            // Without a name in the lookup tables, the device shows as facility|device followed by
            // the source IP in brackets.
            Assert.Equal("East|7[127.0.0.1]", archived.Device);
            Assert.Equal(AlarmState.Archived, archived.GetAlarm().AlarmState);
            // The clone holds the same notification instance, not a copy.
            Assert.Same(notification, ((ArchivedAlarm)archived.Clone()).GetNotification());
        }

        [Fact]
        public void NotificationsAreEqualByEventDeviceImageAndDate()
        {
            NotificationBase a = Notification("West");
            NotificationBase b = Notification("Other");
            // The facilities differ, yet once the event dates match the two notifications are
            // equal; only the different ImageId below makes them unequal.
            b.EventDate = a.EventDate;

            Assert.True(a.Equals(b));
            b.ImageId = 1;
            Assert.False(a.Equals(b));
        }
    }
}
