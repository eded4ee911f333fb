/*
 * Holds the JSON body for dialing out, with four string fields that Json.NET writes under the keys
 * action, outbound, caller and cookie.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class DialOutboundRequestBase
    {
        /// <summary>
        /// All fields start null, and Json.NET writes a null field as a JSON null rather than
        /// leaving it out, unless the serializer settings say otherwise.
        /// </summary>
        private string _action;
        private string _outbound;
        private string _caller;
        private string _cookie;

        [JsonProperty("action")]
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        [JsonProperty("outbound")]
        public string Outbound
        {
            get { return _outbound; }
            set { _outbound = value; }
        }

        [JsonProperty("caller")]
        public string Caller
        {
            get { return _caller; }
            set { _caller = value; }
        }

        [JsonProperty("cookie")]
        public string Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }
    }
}
