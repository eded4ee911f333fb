/*
 * JSON body for an unhold request, naming the action, the target channel and the session cookie
 * under lowercase keys.
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class UnholdRequestBase
    {
        /// <summary>
        /// All three are plain strings with no defaults; any left unset serializes as null, so
        /// callers fill each one before sending the request.
        /// </summary>
        private String _action;
        private String _channel;
        private String _cookie;

        [JsonProperty("action")]
        public String Action
        {
            get { return _action; }
            set { _action = value; }
        }
        [JsonProperty("channel")]
        public String Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }
        [JsonProperty("cookie")]
        public String Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }
    }
}
