/*
 * Holds five string fields of a paging-group list request, each bound to a lowercase JSON key by a
 * Newtonsoft attribute and stored exactly as assigned. Unlike the extension-group and pin-set list
 * requests it has no item_num key, so that key is never sent from this type.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListPaginggroupRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListPaginggroupRequestBase
    {

        private string _action;

        private string _cookie;

        /// <summary>
        /// Page is a string while ListPaginggroupResponseBase reports page as an int, so a caller
        /// wanting page 4 assigns "4"; nothing here checks that it is numeric.
        /// </summary>
        private string _page;

        /// <summary>
        /// Sidx and Sord are passed through unchanged, and any value, including null, is accepted.
        /// </summary>
        private string _sidx;

        private string _sord;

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
        /// Page
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("page")]
        public string Page
        {
            get
            {
                return this._page;
            }
            set
            {
                this._page = value;
            }
        }

        /// <summary>
        /// Sidx
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sidx")]
        public string Sidx
        {
            get
            {
                return this._sidx;
            }
            set
            {
                this._sidx = value;
            }
        }

        /// <summary>
        /// Sord
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sord")]
        public string Sord
        {
            get
            {
                return this._sord;
            }
            set
            {
                this._sord = value;
            }
        }
    }
}
