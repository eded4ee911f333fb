/*
 * Holds the action, channel and cookie strings of a request, bound to lowercase JSON keys by
 * Newtonsoft attributes; its fields match those of HangupRequestBase one for one.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// MuteRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class MuteRequestBase
    {

        private string _action;

        /// <summary>
        /// Channel is passed through untouched; an unset value stays null, and no check on its form
        /// is made before serialization.
        /// </summary>
        private string _channel;

        private string _cookie;

        /// <summary>
        /// action
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("action")]
        public string Action
        {
            // Each accessor only reads or writes its field, so nothing is derived or cached.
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
        /// Channel
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("channel")]
        public string Channel
        {
            get
            {
                return this._channel;
            }
            set
            {
                this._channel = value;
            }
        }

        /// <summary>
        /// Cookie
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
