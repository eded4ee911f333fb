/*
 * Receives one page of the account list reply: the accounts on that page plus the page number,
 * item count and page count, bound to their snake_case JSON keys.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;
using System.Collections.Generic;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class GetListAccountResponseBase
    {
        private List<AccountResponseBase> _account;
        /// <summary>
        /// The three counters stay 0 when the reply lacks their keys.
        /// </summary>
        private int _page;
        private int _total_item;
        private int _total_page;

        [JsonProperty("account")]
        public List<AccountResponseBase> Account
        {
            get { return _account; }
            set { _account = value; }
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

        public GetListAccountResponseBase()
        {
            // Account starts as an empty list, so callers can loop over it even when the reply has
            // no "account" key.
            if (Account == null)
            {
                Account = new List<AccountResponseBase>();
            }
        }

    }
}
