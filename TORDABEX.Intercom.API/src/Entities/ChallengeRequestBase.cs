/*
 * Holds the action, user and version strings that Json.NET writes under those keys for a challenge
 * request. All three start null and must be set by the caller.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;

    [System.SerializableAttribute()]
    public class ChallengeRequestBase
    {
        private string _action;
        private string _user;
        private string _version;

        [JsonProperty("action")]
        public string Action
        {
            get { return this._action; }
            set { this._action = value; }
        }        

        [JsonProperty("user")]
        public string User
        {
            get { return this._user; }
            set { this._user = value; }
        }

        [JsonProperty("version")]
        public string Version
        {
            get { return this._version; }
            set { this._version = value; }
        }
    }
}
