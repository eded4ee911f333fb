/*
 * Defines the JSON body for the acceptCall action, whose action, cookie and channel strings
 * Json.NET writes under those lower-case keys.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class AcceptCallRequestBase
    {
        private string _action;
        private string _cookie;
        private string _channel;

        [JsonProperty("action")]
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        [JsonProperty("cookie")]
        public string Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }

        [JsonProperty("channel")]
        public string Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

    }

    /// <summary>
    /// Has no members, so Json.NET fills nothing from a reply deserialized into it and ignores
    /// every field of that reply.
    /// </summary>
    [Serializable]
    public class AcceptCallResponseBase
    {
    }
}
