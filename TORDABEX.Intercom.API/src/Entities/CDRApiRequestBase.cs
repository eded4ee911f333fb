/*
 * Describes a call-record query serialized as JSON. It carries action, cookie and output format, a
 * page given by numRecords and offset, and a window given by startTime and endTime.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;
    [System.SerializableAttribute()]
    public class CDRApiRequestBase
    {
        private string _action;
        private string _cookie;
        private string _format;
        /// <summary>
        /// The offset defaults to 0, so an unset request starts at the first record.
        /// </summary>
        private int _offset;
        /// <summary>
        /// Start and end times stay strings, so their format is whatever the caller writes.
        /// </summary>
        private string _startTime;
        private string _endTime;

        [JsonProperty("action")]
        public string Action
        {
            get { return this._action; }
            set { this._action = value; }
        }

        [JsonProperty("cookie")]
        public string Cookie
        {
            get { return this._cookie; }
            set { this._cookie = value; }
        }

        [JsonProperty("format")]
        public string Format
        {
            get { return this._format; }
            set { this._format = value; }
        }

        [JsonProperty("numRecords")]
        public int NumRecords
        {
            get { return this._numRecords; }
            set { this._numRecords = value; }
        }
        /// <summary>
        /// The field initializer gives 1000, so a request that never sets NumRecords still asks for
        /// 1000 records; it runs before any constructor body even though the field sits below its
        /// property.
        /// </summary>
        private int _numRecords = 1000;

        [JsonProperty("offset")]
        public int Offset
        {
            get { return this._offset; }
            set { this._offset = value; }
        }

        [JsonProperty("startTime")]
        public string StartTime
        {
            get { return this._startTime; }
            set { this._startTime = value; }
        }

        [JsonProperty("endTime")]
        public string EndTime
        {
            get { return this._endTime; }
            set { this._endTime = value; }
        }
    }
}
