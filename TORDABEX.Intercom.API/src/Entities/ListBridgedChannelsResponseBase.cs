/*
 * Receives one page of BridgedChannelResponseBase entries plus paging counters from a JSON reply.
 * The constructor seeds Channel with an empty list so code reading a reply that lacks the
 * "channel" key can still iterate it, and the three counters are ints that stay 0 when their keys
 * are missing.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListBridgedChannelsResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListBridgedChannelsResponseBase
    {
        private System.Collections.Generic.List<BridgedChannelResponseBase> _channel;

        /// <summary>
        /// ListBridgedChannelsResponseBase
        /// </summary>
        public ListBridgedChannelsResponseBase()
        {
            // The field has no initializer, so this test always finds null and the list is
            // created; Newtonsoft's default handling then adds the reply's items to this same
            // list, while an explicit "channel": null replaces it with null.
            if (Channel == null)
            {
                Channel = new System.Collections.Generic.List<BridgedChannelResponseBase>();
            }
        }

        /// <summary>
        /// A JSON null or non-numeric text in page, total_item or total_page fails deserialization,
        /// since an int cannot hold either.
        /// </summary>
        private int _page;

        private int _total_item;

        private int _total_page;

        /// <summary>
        /// Channel
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("channel")]
        public System.Collections.Generic.List<BridgedChannelResponseBase> Channel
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
    }
}
