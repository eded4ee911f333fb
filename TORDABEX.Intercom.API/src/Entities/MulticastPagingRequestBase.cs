/*
 * Holds the action, caller, cookie and pagingnum strings of a request, each bound to a lowercase
 * JSON key by a Newtonsoft attribute. It has the same fields as MulticastPagingHangupRequestBase,
 * plus caller.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// MulticastPagingRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class MulticastPagingRequestBase
    {
        private string _action;

        /// <summary>
        /// Caller is stored exactly as given, so an empty string and null are sent differently: ""
        /// stays "", while null is written as a JSON null under default settings.
        /// </summary>
        private string _caller;

        private string _cookie;

        /// <summary>
        /// Pagingnum is a string, so a numeric value has to be turned into text, such as 600 into
        /// "600", before assignment.
        /// </summary>
        private string _pagingnum;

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
        /// Caller
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("caller")]
        public string Caller
        {
            get
            {
                return this._caller;
            }
            set
            {
                this._caller = value;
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
        /// Pagingnum
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("pagingnum")]
        public string Pagingnum
        {
            get
            {
                return this._pagingnum;
            }
            set
            {
                this._pagingnum = value;
            }
        }
    }
}
