/*
 * JSON body for a system-status query, carrying only an action name and a cookie under lowercase
 * keys.
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// Both values are plain strings with no defaults, so either one serializes as null unless the
    /// caller sets it before sending.
    /// </summary>
    [Serializable]
    public class GetSystemStatusRequestBase
    {
        private String _action;
        private String _cookie;

        [JsonProperty("action")]
        public String Action
        {
            get { return _action; }
            set { _action = value; }
        }

        [JsonProperty("cookie")]
        public String Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }
    }
}
