/*
 * Maps one channel entry of a JSON reply onto string properties, one per key. They cover the
 * identifiers, channel name and state, service, caller and connected name and number, allocation
 * time, call id, and inbound and outbound trunk names. Every value stays a string, so parsing is
 * left to callers. Json.NET matches keys through the attributes, so renaming a C# property does
 * not change the key it reads.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using System;
    using Newtonsoft.Json;    

    [System.SerializableAttribute()]
    public class UnbridgedChannelResponseBase
    {
        private string _uniqueid;
        private string _linkedid;
        private string _channel;
        /// <summary>
        /// State is raw text rather than an enum, so any value the reply sends is accepted as is.
        /// </summary>
        private string _state;
        private string _service;
        private string _callername;
        private string _callernum;
        private string _connectedname;
        private string _connectednum;
        /// <summary>
        /// The allocation time is kept as the reply's string with no DateTime conversion, so
        /// comparing or sorting times needs parsing first.
        /// </summary>
        private string _alloc_time;
        private string _callid;
        /// <summary>
        /// A key that is missing from the reply leaves the matching property null, since Json.NET
        /// only sets members whose keys it finds.
        /// </summary>
        private string _inbound_trunk_name;
        private string _outbound_trunk_name;

        /// <summary>
        /// The attribute, not the property name, decides the key: UniqueId reads uniqueid.
        /// </summary>
        [JsonProperty("uniqueid")]
        public string UniqueId
        {
            get { return this._uniqueid; }
            set { this._uniqueid = value; }
        }

        [JsonProperty("linkedid")]
        public string LinkedId
        {
            get { return this._linkedid; }
            set { this._linkedid = value; }
        }

        [JsonProperty("channel")]
        public string Channel
        {
            get { return this._channel; }
            set { this._channel = value; }
        }

        [JsonProperty("state")]
        public string State
        {
            get { return this._state; }
            set { this._state = value; }
        }

        [JsonProperty("service")]
        public string Service
        {
            get { return this._service; }
            set { this._service = value; }
        }

        [JsonProperty("callername")]
        public string CallerName
        {
            get { return this._callername; }
            set { this._callername = value; }
        }

        [JsonProperty("callernum")]
        public string CallerNum
        {
            get { return this._callernum; }
            set { this._callernum = value; }
        }

        [JsonProperty("connectedname")]
        public string ConnectedName
        {
            get { return this._connectedname; }
            set { this._connectedname = value; }
        }

        [JsonProperty("connectednum")]
        public string ConnectedNum
        {
            get { return this._connectednum; }
            set { this._connectednum = value; }
        }

        [JsonProperty("alloc_time")]
        public string Alloc_Time
        {
            get { return this._alloc_time; }
            set { this._alloc_time = value; }
        }

        [JsonProperty("callid")]
        public string CallId
        {
            get { return this._callid; }
            set { this._callid = value; }
        }

        [JsonProperty("inbound_trunk_name")]
        public string Inbound_Trunk_Name
        {
            get { return this._inbound_trunk_name; }
            set { this._inbound_trunk_name = value; }
        }

        [JsonProperty("outbound_trunk_name")]
        public string Outbound_Trunk_Name
        {
            get { return this._outbound_trunk_name; }
            set { this._outbound_trunk_name = value; }
        }        
    }
}
