/*
 * Holds the action, cookie and options strings of a request, each bound by a Newtonsoft attribute
 * to a lowercase JSON key and stored without checks.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListOutboundRouteRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListOutboundRouteRequestBase
    {
        /// <summary>
        /// Unlike the extension-group, pin-set and paging-group list requests, this one has no page
        /// key.
        /// </summary>
        private string _action;

        private string _cookie;

        /// <summary>
        /// Options is one string, so any structured set of options has to be turned into text by
        /// the caller before assignment; the value is sent as-is.
        /// </summary>
        private string _options;

        /// <summary>
        /// Action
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
        /// Options
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("options")]
        public string Options
        {
            get
            {
                return this._options;
            }
            set
            {
                this._options = value;
            }
        }
    }
}
