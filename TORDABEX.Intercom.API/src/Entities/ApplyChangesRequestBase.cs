/*
 * Holds the action and cookie strings that an apply-changes request serializes through Json.NET.
 * Neither has a default, so an unset one stays null.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;

    [System.SerializableAttribute()]
    public class ApplyChangesRequestBase
    {
        private string _action;
        private string _cookie;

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
    }
}
