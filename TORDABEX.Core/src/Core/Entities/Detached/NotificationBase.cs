/*
 * Event notification holding event, device and image ids, timestamps, source address, protocol
 * results and extended data. It derives its video path from the NAS setting and Id, and MustRetry
 * combines that path with the date and device checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TORDABEX.Core.Entities.PhotoVideo;
using TORDABEX.Utils;
using TORDABEX.Common;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    [KnownType(typeof(ProtocolResult))]
    [KnownType(typeof(Archetype))]
    public class NotificationBase
    {
        public Guid Id;
        public int Priority = 1;
        public int EventId;
        public int DeviceId;
        public long ImageId;
        public DateTime EventDate;
        public DateTime ReceivedDateTime;
        public int SourceSystemPort;
        public string SourceSystemIP = "";
        public string Facility;

        public bool MayHasVideo 
        { 
            get
            {
                // True only for events dated before the local current time, from a device id of
                // zero or more.
                return (EventDate < DateTime.Now && DeviceId > -1);
            } 
        }
        public string VideoFile
        { 
            get
            {
                // Id in format "N" is 32 hex digits without hyphens, giving
                // <NAS>\Videos\AlarmId-<hex>. Callers probe it both as a folder and with ".mp4"
                // appended.
                return (Globals.MySetting("NAS") + "\\Videos\\" + "AlarmId-" + Id.ToString("N"));
            }
        }

        /// <summary>
        /// Skipped by binary serialization, so after deserialization this field and Videos are null
        /// rather than empty lists.
        /// </summary>
        [NonSerialized]
        public List<PhotoData> Photos = new List<PhotoData>();

        [NonSerialized]
        public List<VideoData> Videos = new List<VideoData>();

        public List<ProtocolResult> StateDatas = new List<ProtocolResult>();
        public Archetype ExtendedData = new Archetype((Guid?)null);
        /// <summary>
        /// Retry while a video may exist but neither the .mp4 file nor the folder is found yet.
        /// </summary>
        public bool MustRetry { get { return MayHasVideo && !Globals.FileExists(VideoFile + ".mp4") && !System.IO.Directory.Exists(VideoFile); } }

        /// <summary>
        /// Matches on event, device and image ids and event date; Id, priority and received time
        /// are ignored. The argument must not be null, and object.Equals is not overridden.
        /// </summary>
        public bool Equals(NotificationBase that)
        {
            return that.EventId == this.EventId &&
                that.DeviceId == this.DeviceId &&
                that.ImageId == this.ImageId &&
                that.EventDate == this.EventDate;
        }
    }
}
