/*
 * Carries the action and cookie strings of a request under lowercase JSON keys, stored exactly as
 * assigned with no checks.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListUnbridgedChannelsRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListUnBridgedChannelsRequestBase
    {

        /// <summary>
        /// Both fields stay null until set, and under default serializer settings a null is written
        /// out as a JSON null rather than dropped.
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
