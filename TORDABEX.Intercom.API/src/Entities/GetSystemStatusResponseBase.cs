/*
 * JSON body of a system-status reply, mapping hyphenated keys such as "idle-time" and
 * "serial-number" onto underscore-named string properties.
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class GetSystemStatusResponseBase
    {
        /// <summary>
        /// Every value, including the time and uptime fields, is kept as the raw string from the
        /// reply with no parsing, so any date or duration format passes through unchanged and
        /// callers must convert it themselves if needed.
        /// </summary>
        private String _idle_time;
        private String _part_number;
        private String _serial_number;
        private String _system_time;
        private String _up_time;

        [JsonProperty("idle-time")]
        public String Idle_Time
        {
            get { return _idle_time; }
            set { _idle_time = value; }
        }

        [JsonProperty("part-number")]
        public String Part_Number
        {
            get { return _part_number; }
            set { _part_number = value; }
        }

        [JsonProperty("serial-number")]
        public String Serial_Number
        {
            get { return _serial_number; }
            set { _serial_number = value; }
        }

        [JsonProperty("system-time")]
        public String System_Time
        {
            get { return _system_time; }
            set { _system_time = value; }
        }

        [JsonProperty("up-time")]
        public String Up_Time
        {
            get { return _up_time; }
            set { _up_time = value; }
        }
    }
}
