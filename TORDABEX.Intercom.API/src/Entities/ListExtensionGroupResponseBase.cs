/*
 * Receives one page of ExtensionGroupResponseBase entries with paging counters from a JSON reply.
 * The constructor seeds Extension_Group with an empty list so a reply without the
 * "extension_group" key still leaves something to iterate, while the counters stay 0 when their
 * keys are absent.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListExtensionGroupResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListExtensionGroupResponseBase
    {
        private System.Collections.Generic.List<ExtensionGroupResponseBase> _extension_group;

        /// <summary>
        /// ListExtensionGroupResponseBase
        /// </summary>
        public ListExtensionGroupResponseBase()
        {
            // With no field initializer this check always succeeds; Newtonsoft's default handling
            // then fills this same list, but an explicit "extension_group": null in the reply sets
            // it back to null.
            if (Extension_Group == null)
            {
                Extension_Group = new System.Collections.Generic.List<ExtensionGroupResponseBase>();
            }
        }

        /// <summary>
        /// Total_Item, Total_Page and Page are ints, so a 0 left by a missing key looks the same as
        /// a real 0 sent by the server.
        /// </summary>
        private int _total_item;

        private int _total_page;

        private int _page;

        /// <summary>
        /// Extension_Group
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("extension_group")]
        public System.Collections.Generic.List<ExtensionGroupResponseBase> Extension_Group
        {
            get
            {
                return this._extension_group;
            }
            set
            {
                this._extension_group = value;
            }
        }

        /// <summary>
        /// Total_Item
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("total_item")]
        public int Total_Item
        {
            get
            {
                return this._total_item;
            }
            set
            {
                this._total_item = value;
            }
        }

        /// <summary>
        /// Total_Page
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("total_page")]
        public int Total_Page
        {
            get
            {
                return this._total_page;
            }
            set
            {
                this._total_page = value;
            }
        }

        /// <summary>
        /// Page
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("page")]
        public int Page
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
