/*
 * Wraps a NotificationBase for display and resolves device and event names through static tables
 * keyed "facility|id", falling back to the raw key. The tables and DefaultFacility are shared by
 * every instance, so they must be filled before names are read. Most properties return a default
 * when Notification is null, but Device, Event, InProgressUser, HasVideo and HasPhoto read it
 * directly and need it set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TORDABEX.Utils;
using TORDABEX.Common;

namespace TORDABEX.Core.Entities.Notifications
{
    [Serializable]
    public class AlarmData
    {
        public TORDABEX.Core.Entities.Detached.NotificationBase Notification { get; set; }

        public Guid NotificationId { get { return (Notification == null ? Guid.Empty : Notification.Id); } }
        public string Device
        {
            get
            {
                // Lookup order is the exact facility, then the "*" wildcard, then the raw key. For
                // example, facility TORDABEX and device 7 try "TORDABEX|7", then "*|7", and
                // otherwise return "TORDABEX|7".
                if (Devices.ContainsKey(FacilityName + "|" + Notification.DeviceId.ToString()))
                    return (Devices[FacilityName + "|" + Notification.DeviceId.ToString()]); 
                
                if (Devices.ContainsKey("*|" + Notification.DeviceId.ToString()))
                    return (Devices["*|" + Notification.DeviceId.ToString()]);
                
                return FacilityName + "|" + Notification.DeviceId.ToString(); 
            }
        }
        public string Event
        {
            get
            {
                // Unlike Device, no "*" wildcard entry is consulted.
                if (AlarmEvents.ContainsKey(FacilityName + "|" + Notification.EventId.ToString()))
                    return (AlarmEvents[FacilityName + "|" + Notification.EventId.ToString()]);
                return FacilityName + "|" + Notification.EventId.ToString();
            }
        }
        public static Dictionary<string, string> AlarmEvents = new Dictionary<string, string>();
        public static Dictionary<string, string> Devices = new Dictionary<string, string>();
        public static string DefaultFacility = "TORDABEX";
        /// <summary>
        /// A null notification or a null or empty Facility falls back to DefaultFacility.
        /// </summary>
        public string FacilityName { get { return (Notification == null || (Notification.Facility ?? "") == "" ? DefaultFacility : Notification.Facility); } }
        public int Priority { get { return (Notification == null ? -1 : Notification.Priority); } }
        /// <summary>
        /// ToLocalTime treats a Kind of Unspecified as UTC when converting.
        /// </summary>
        public DateTime SourceSystemTimeStamp { get { return (Notification == null ? DateTime.MinValue : Notification.EventDate.ToLocalTime()); } }
        public DateTime ReceivedDateTime { get { return (Notification == null ? DateTime.MinValue : Notification.ReceivedDateTime.ToLocalTime()); } }
        /// <summary>
        /// Returns "" when ExtendedData has no "message" key.
        /// </summary>
        public string Message { get { return (Notification == null || !(Notification.ExtendedData.ContainsKey("message")) ? "" : (string)Notification.ExtendedData.Get("message", "")); } }
        public string SourceSystemIP { get { return (Notification == null ? "IP empty" : Notification.SourceSystemIP); } }
        public string InProgressUser
        {
            // Stored in the notification's ExtendedData, so it travels with it; null reads and
            // writes both become "".
            get { return Notification.ExtendedData.Get("InProgressUser", "")?.ToString()??""; }
            set { Notification.ExtendedData.Set("InProgressUser", value??""); }
        }
        public AlarmState AlarmState { get; set; }
        /// <summary>
        /// Caches the first video probe. Later reads reuse it even if the file or folder appears
        /// afterwards.
        /// </summary>
        private bool? _hasvideo = null;
        public bool HasVideo 
        {
            get
            {
                bool hasvideo;

                if (!_hasvideo.HasValue)
                {
                    _hasvideo = ( hasvideo = Globals.FileExists(this.Notification.VideoFile + ".mp4") || Directory.Exists(this.Notification.VideoFile));
                }
                else
                    hasvideo = _hasvideo.Value;

                return hasvideo;
            }
        
        }
        public bool HasPhoto
        {
            get
            {
                // Probes the first photo file, pic<Id "N">_1.jpg, on every read without caching,
                // then falls back to ImageId > 0.
                if(File.Exists(Globals.MySetting("NAS") + "\\Photos\\pic" + this.Notification.Id.ToString("N")+"_1.jpg"))
                {
                    return true;
                }

                return (this.Notification.ImageId > 0);

            }
        }
        /// <summary>
        /// Stores the reference; a null notification is tolerated only by the null-guarded
        /// properties.
        /// </summary>
        public AlarmData(TORDABEX.Core.Entities.Detached.NotificationBase notification) { Notification = notification; }
    }
}
