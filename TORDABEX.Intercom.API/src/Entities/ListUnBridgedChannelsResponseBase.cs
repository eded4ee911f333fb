/*
 * Receives one page of UnbridgedChannelResponseBase entries with paging counters from a JSON
 * reply. It binds the same "channel" key as ListBridgedChannelsResponseBase but to a different
 * element type, so each reply has to be read into the matching class. The constructor seeds an
 * empty list so a missing key still leaves something to iterate.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListUnbridgedChannelsResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListUnBridgedChannelsResponseBase
    {
        private System.Collections.Generic.List<UnbridgedChannelResponseBase> _channel;

        /// <summary>
        /// ListUnbridgedChannelsResponseBase
        /// </summary>
        public ListUnBridgedChannelsResponseBase()
        {
            // The field has no initializer, so this always creates the list; an explicit
            // "channel": null in the reply later overwrites it with null.
            if (Channel == null)
            {
                Channel = new System.Collections.Generic.List<UnbridgedChannelResponseBase>();
            }
        }

        /// <summary>
        /// Page and the totals are ints: absent keys leave 0, and null or non-numeric text fails
        /// deserialization.
        /// </summary>
        private int _page;

        private int _total_item;

        private int _total_page;

        /// <summary>
        /// Channel
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("channel")]
        public System.Collections.Generic.List<UnbridgedChannelResponseBase> Channel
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
