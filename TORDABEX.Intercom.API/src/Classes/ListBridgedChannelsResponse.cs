/*
 * Reply for listing bridged channels: the body is mapped from the JSON key "response", while the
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
    public class ListBridgedChannelsResponse: StatusResponseBase
    {
        private ListBridgedChannelsResponseBase _response;

        [JsonProperty("response")]
        public ListBridgedChannelsResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ListBridgedChannelsResponse()
        {
            // The field starts null, so an empty body is always seeded; if the reply has no
            // "response" key, callers still get an object and can read it without a null check.
            if(response == null)
            {
                response = new ListBridgedChannelsResponseBase();
            }
        }
    }
}
