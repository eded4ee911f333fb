/*
 * Holds the action, cookie and pagingnum strings of a request, each bound to a lowercase JSON key
 * by a Newtonsoft attribute and passed through unchanged.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// MulticastPagingHangupRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class MulticastPagingHangupRequestBase
    {
        private string _action;

        private string _cookie;

        /// <summary>
        /// Pagingnum is text, so a numeric value must be converted by the caller, for example 600
        /// into "600"; no format check is made here.
        /// </summary>
        private string _pagingnum;

        /// <summary>
        /// Action
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("action")]
        public string Action
        {
            // Accessors keep no derived state, so properties may be set in any order.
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
