/*
 * Carries the action and cookie strings of a request, bound to lowercase JSON keys by Newtonsoft
 * attributes and stored as set without checks.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListBridgedChannelsRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListBridgedChannelsRequestBase
    {
        /// <summary>
        /// Neither field has an initializer, so under default settings a request built without
        /// assigning them serializes both values as null.
        /// </summary>
        private string _action;

        private string _cookie;

        /// <summary>
        /// action
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("action")]
        public string Action
        {
            get
            {
                return this._action;
            }
            set
            {
                this._action = value;
            }
        }

        /// <summary>
        /// cookie
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cookie")]
        public string Cookie
        {
            get
            {
                return this._cookie;
            }
            set
            {
                this._cookie = value;
            }
        }
    }
}
