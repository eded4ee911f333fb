/*
 * Holds five strings, action, cookie, channel, type and variable, each bound to a lowercase JSON
 * key by a Newtonsoft attribute and stored exactly as assigned. No value is checked or defaulted,
 * so unset properties serialize as null under default settings.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// PlayPromptByOrgRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class PlayPromptByOrgRequestBase
    {
        private string _action;

        /// <summary>
        /// Cookie is bound to lowercase "cookie", unlike the "Cookie" key of LoginResponseBase;
        /// Newtonsoft writes the attribute's exact spelling when serializing.
        /// </summary>
        private string _cookie;

        private string _channel;

        private string _type;

        /// <summary>
        /// Type and Variable are free text with no allowed set of values enforced; whatever is
        /// assigned goes out unchanged.
        /// </summary>
        private string _variable;

        /// <summary>
        /// Action
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("action")]
        public string Action
        {
            // Accessors keep no state beyond their fields, so assignment order does not matter and
            // a later set overwrites an earlier one.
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
        /// Type
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("type")]
        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        /// <summary>
        /// Variable
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("variable")]
        public string Variable
        {
            get
            {
                return this._variable;
            }
            set
            {
                this._variable = value;
            }
        }
    }
}
