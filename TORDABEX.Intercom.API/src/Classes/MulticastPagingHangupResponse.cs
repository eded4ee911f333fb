/*
 * Reply for hanging up a multicast page: the body comes from the JSON key "response", while the
 * remaining members are inherited from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class MulticastPagingHangupResponse : StatusResponseBase
    {
        private MulticastPagingHangupResponseBase _response;

        [JsonProperty("response")]
        public MulticastPagingHangupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public MulticastPagingHangupResponse()
        {
            // The field starts null, so this always seeds an empty body; if the reply omits
            // "response", callers get this empty object instead of null and can read it without a
            // null check.
            if (response == null)
            {
                response = new MulticastPagingHangupResponseBase();
            }
        }
    }
}
