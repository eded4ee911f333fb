/*
 * Reply for listing outbound routes: the body sits under "response", and three integer paging
 * counters are read from top-level keys beside it, next to members inherited from
 * StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ListOutboundRouteResponse : StatusResponseBase
    {
        private ListOutboundRouteResponseBase _response;
        /// <summary>
        /// Page, item and page counts map to the top-level keys "page", "total_item" and
        /// "total_page", not to keys inside "response"; each is an int, so it stays 0 when the
        /// reply leaves it out.
        /// </summary>
        private int _page;
        private int _total_item;
        private int _total_page;

        [JsonProperty("response")]
        public ListOutboundRouteResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        [JsonProperty("page")]
        public int Page
        {
            get { return _page; }
            set { _page = value; }
        }

        [JsonProperty("total_item")]
        public int Total_Item
        {
            get { return _total_item; }
            set { _total_item = value; }
        }

        [JsonProperty("total_page")]
        public int Total_Page
        {
            get { return _total_page; }
            set { _total_page = value; }
        }

        public ListOutboundRouteResponse()
        {
            // The field is null at this point, so an empty body is always seeded; a reply without
            // "response" still leaves an object to read.
            if (response == null)
            {
                response = new ListOutboundRouteResponseBase();
            }
        }
    }
}
