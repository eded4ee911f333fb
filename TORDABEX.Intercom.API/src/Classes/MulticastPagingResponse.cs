/*
 * Reply for starting a multicast page: the body is mapped from the JSON key "response", and other
 * members come from the StatusResponseBase parent.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class MulticastPagingResponse : StatusResponseBase
    {
        private MulticastPagingResponseBase _response;

        [JsonProperty("response")]
        public MulticastPagingResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public MulticastPagingResponse()
        {
            // Always true during construction, so an empty body is created; a reply without
            // "response" leaves response as this object, so readers need no null check.
            if (response == null)
            {
                response = new MulticastPagingResponseBase();
            }
        }
    }
}
