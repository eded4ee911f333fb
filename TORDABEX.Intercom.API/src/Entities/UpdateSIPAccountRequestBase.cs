/*
 * JSON body for updating a SIP account: an action, a session cookie, the extension to change and a
 * permission value, each a string under a lowercase key.
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class UpdateSIPAccountRequestBase
    {
        /// <summary>
        /// None of these has a default, so each serializes as null unless set; the permission value
        /// is passed through as raw text with no checking.
        /// </summary>
        private String _action;
        private String _cookie;
        private String _extension;
        private String _permission;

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
        [JsonProperty("extension")]
        public String Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }
        [JsonProperty("permission")]
        public String Permission
        {
            get { return _permission; }
            set { _permission = value; }
        }
    }
}
