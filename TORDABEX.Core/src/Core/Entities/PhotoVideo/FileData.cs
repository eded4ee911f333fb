/*
 * Defines file payload records. An abstract base holds the id, type, length, name, bytes and
 * notification id. PhotoData adds an alarm id, width, height, a time stamp and a HasPhoto check,
 * and VideoData reads its file from disk by FileName.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Entities.PhotoVideo
{
    [Serializable]
    [DataContract]
    [JsonObject]
    public abstract class FileData
    {
        [DataMember]
        [JsonProperty]
        public Guid Id { get; set; }

        /// <summary>
        /// Nullable, so an unset file type stays null instead of defaulting to zero.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public FILE_TYPE? FileType { get; set; }

        /// <summary>
        /// This is set on its own; nothing here keeps it equal to FileBytes.Length.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public long FileLength { get; set; }

        [DataMember]
        [JsonProperty]
        public string FileName { get; set; }

        [DataMember]
        [JsonProperty]
        public byte[] FileBytes { get; set; }

        [DataMember]
        [JsonProperty]
        public Guid NotificationId { get; set; }

    }

    [Serializable]
    [DataContract]
    [JsonObject]
    public class PhotoData : FileData
    {
        #region Construction

        public PhotoData()
        {
        }

        /// <summary>
        /// Only AlarmId and TimeStamp are set; bytes, size and the other base fields stay at their
        /// defaults.
        /// </summary>
        public PhotoData(Guid alarmId, DateTime timeStamp)
            : this()
        {
            this.AlarmId = alarmId;
            this.TimeStamp = timeStamp;
        }

        #endregion

        #region Properties

        [DataMember]
        [JsonProperty]
        public Guid AlarmId { get; set; }

        /// <summary>
        /// Not serialized. It is true only when FileBytes holds at least one byte, so a null array
        /// and an empty array both count as no photo.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public bool HasPhoto
        {
            get
            {
                if (this.FileBytes != null && this.FileBytes.Length > 0)
                {
                    return true;
                }
                return false;
            }
        }

        [DataMember]
        [JsonProperty]
        public uint Width { get; set; }

        [DataMember]
        [JsonProperty]
        public uint Height { get; set; }

        [DataMember]
        [JsonProperty]
        public DateTime TimeStamp { get; set; }

        #endregion

    }

    [JsonObject]
    public class VideoData : FileData
    {
        [DataMember]
        [JsonProperty]
        public bool VideoProcessEndedOk { get; set; }

        /// <summary>
        /// FileName is used as a file path, so a relative one resolves against the process's
        /// current directory. When FileName is empty or the file doesn't exist, the method returns
        /// false with a null video and a message; File.ReadAllBytes can still throw, for example on
        /// access errors.
        /// </summary>
        public bool LoadVideo(out byte[] video, out string message)
        {
            if (string.IsNullOrEmpty(this.FileName))
            {
                video = null;
                message = "Property 'FileName' is not setted.";
                return false;
            }
            else if (File.Exists(this.FileName))
            {
                video = File.ReadAllBytes(this.FileName);
                message = "Video '" + this.FileName + "' loaded";
                return true;
            }
            else
            {
                video = null;
                message = "Video file '" + this.FileName + "' does not exist.";
                return false;
            }

        }

    }
}
