/*
 * Holds six string fields of an extension-group list request, each bound to a lowercase JSON key
 * by a Newtonsoft attribute. Page and item_num are strings here while
 * ListExtensionGroupResponseBase reports page as an int, so a caller turns numbers into text, such
 * as 3 into "3", before assigning them.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListExtensionGroupRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListExtensionGroupRequestBase
    {
        private string _action;

        private string _cookie;

        /// <summary>
        /// No range or format is enforced: "0", "-1" or an empty string are stored and sent exactly
        /// as given.
        /// </summary>
        private string _item_num;

        /// <summary>
        /// Sidx and Sord are free text passed through untouched; no allowed set of values is
        /// checked here.
        /// </summary>
        private string _sidx;

        private string _sord;

        private string _page;

        /// <summary>
        /// Action
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("action")]
        public string Action
        {
            // Each accessor only reads or writes its own field, so assigning one property never
            // alters another and the order of assignments does not matter.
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

        /// <summary>
        /// Item_Num
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("item_num")]
        public string Item_Num
        {
            get
            {
                return this._item_num;
            }
            set
            {
                this._item_num = value;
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
    }
}
