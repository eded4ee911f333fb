/*
 * Holds one bridged channel pair as a flat JSON record. Each public property carries a
 * JsonProperty attribute that binds it to a lower-case snake_case key, so Newtonsoft.Json reads
 * and writes the payload by those keys, not by the C# names. Every property passes straight
 * through to its private backing field, with no validation or conversion. Members come in numbered
 * pairs for the two bridged sides, plus bridge-level and trunk fields. Every value is a string
 * except one int, so string keys missing from the payload stay null after deserialization.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// 获取通道桥接
    /// </summary>
    [Serializable]
    public class BridgedChannelResponseBase
    {
        private string _bridge_id;

        /// <summary>
        /// 桥接ID
        /// </summary>
        [JsonProperty("bridge_id")]
        public string Bridge_Id
        {
            get { return _bridge_id; }
            set { _bridge_id = value; }
        }

        /// <summary>
        /// Bridge_Time is a string, so no date parsing happens here. Callers that compare or sort
        /// times must parse it themselves, in whatever format the payload supplies.
        /// </summary>
        private string _bridge_time;

        /// <summary>
        /// 桥接时间
        /// </summary>
        [JsonProperty("bridge_time")]
        public string Bridge_Time
        {
            get { return _bridge_time; }
            set { _bridge_time = value; }
        }

        /// <summary>
        /// The members ending in 1 and 2 form two parallel sets: Callerid1, Channel1, Name1 and
        /// Uniqueid1 belong together, as do their 2 counterparts. Code that swaps the sides must
        /// swap all four members together.
        /// </summary>
        private string _callerid1;

        /// <summary>
        /// 主叫号码1
        /// </summary>
        [JsonProperty("callerid1")]
        public string Callerid1
        {
            get { return _callerid1; }
            set { _callerid1 = value; }
        }

        private string _callerid2;

        /// <summary>
        /// 主叫号码2
        /// </summary>
        [JsonProperty("callerid2")]
        public string Callerid2
        {
            get { return _callerid2; }
            set { _callerid2 = value; }
        }

        private string _channel1;

        /// <summary>
        /// 主叫通道
        /// </summary>
        [JsonProperty("channel1")]
        public string Channel1
        {
            get { return _channel1; }
            set { _channel1 = value; }
        }

        private string _channel2;

        /// <summary>
        /// 被叫通道
        /// </summary>
        [JsonProperty("channel2")]
        public string Channel2
        {
            get { return _channel2; }
            set { _channel2 = value; }
        }

        /// <summary>
        /// Have_Send is an int, not a string. A missing key leaves 0, which cannot be told apart
        /// from an explicit 0, and a JSON null makes Json.NET throw because int cannot hold null.
        /// </summary>
        private int _have_send;

        /// <summary>
        /// 是否已发送
        /// </summary>
        [JsonProperty("have_send")]
        public int Have_Send
        {
            get { return _have_send; }
            set { _have_send = value; }
        }

        /// <summary>
        /// The two trunk names are independent strings, and either one is null when the payload
        /// omits its key.
        /// </summary>
        private string _inbound_trunk_name;

        /// <summary>
        /// 入局
        /// </summary>
        [JsonProperty("inbound_trunk_name")]
        public string Inbound_Trunk_Name
        {
            get { return _inbound_trunk_name; }
            set { _inbound_trunk_name = value; }
        }

        private string _name1;

        /// <summary>
        /// 号码1
        /// </summary>
        [JsonProperty("name1")]
        public string Name1
        {
            get { return _name1; }
            set { _name1 = value; }
        }

        private string _name2;

        /// <summary>
        /// 号码2
        /// </summary>
        [JsonProperty("name2")]
        public string Name2
        {
            get { return _name2; }
            set { _name2 = value; }
        }

        private string _outbound_trunk_name;

        /// <summary>
        /// 出局
        /// </summary>
        [JsonProperty("outbound_trunk_name")]
        public string Outbound_Trunk_Name
        {
            get { return _outbound_trunk_name; }
            set { _outbound_trunk_name = value; }
        }

        private string _uniqueid1;

        /// <summary>
        /// 唯一编号1
        /// </summary>
        [JsonProperty("uniqueid1")]
        public string Uniqueid1
        {
            get { return _uniqueid1; }
            set { _uniqueid1 = value; }
        }

        private string _uniqueid2;

        /// <summary>
        /// 唯一编号2
        /// </summary>
        [JsonProperty("uniqueid2")]
        public string Uniqueid2
        {
            get { return _uniqueid2; }
            set { _uniqueid2 = value; }
        }
    }
}
