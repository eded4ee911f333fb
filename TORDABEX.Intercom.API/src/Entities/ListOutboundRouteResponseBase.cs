/*
 * Receives an array of OutboundRouteResponseBase entries and three paging counters from a JSON
 * reply. The constructor sets an empty array so a reply without "outbound_route" still yields a
 * zero-length array rather than null.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListOutboundRouteResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListOutboundRouteResponseBase
    {
        private OutboundRouteResponseBase[] _outbound_route_response_base;

        /// <summary>
        /// ListOutboundRouteResponseBase
        /// </summary>
        public ListOutboundRouteResponseBase()
        {
            // This test always sees null, since the field has no initializer. Newtonsoft cannot
            // grow an array in place, so when the key is present it builds a new array and assigns
            // it through the setter, replacing this empty one.
            if (Outbound_Route == null)
            {
                Outbound_Route = new OutboundRouteResponseBase[] { };
            }
        }

        /// <summary>
        /// The counters are ints that stay 0 when their keys are missing; a JSON null in any of
        /// them fails deserialization.
        /// </summary>
        private int _page;

        private int _total_item;

        private int _total_page;

        /// <summary>
        /// Outbound_Route
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("outbound_route")]
        public OutboundRouteResponseBase[] Outbound_Route
        {
            get
            {
                return this._outbound_route_response_base;
            }
            set
            {
                this._outbound_route_response_base = value;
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
