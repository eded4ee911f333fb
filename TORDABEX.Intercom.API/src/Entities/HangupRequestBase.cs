/*
 * Holds the action, channel and cookie strings of a hangup request, each bound to a lowercase JSON
 * key by a Newtonsoft attribute and passed through its accessor unchanged.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// HangupRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class HangupRequestBase
    {

        private string _action;

        /// <summary>
        /// Channel is stored exactly as given; left unset it stays null and, under default
        /// serializer settings, is written as "channel": null rather than omitted.
        /// </summary>
        private string _channel;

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
        /// channel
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
