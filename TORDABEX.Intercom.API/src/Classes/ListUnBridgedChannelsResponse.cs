/*
 * Reply for listing unbridged channels: the body is mapped from the JSON key "response", and any
 * other members are inherited from the StatusResponseBase parent.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ListUnBridgedChannelsResponse : StatusResponseBase
    {
        private ListUnBridgedChannelsResponseBase _response;

        [JsonProperty("response")]
        public ListUnBridgedChannelsResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ListUnBridgedChannelsResponse()
        {
            // Always true at construction, so an empty body is created; when the reply has no
            // "response" key, readers still get an object rather than null and can use it without
            // a null check.
            if (response == null)
            {
                response = new ListUnBridgedChannelsResponseBase();
            }
        }
    }
}
