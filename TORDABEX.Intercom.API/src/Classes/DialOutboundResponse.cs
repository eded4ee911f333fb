/*
 * Reply for an outbound dial: the body is mapped from the JSON key "response", while any further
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
    public class DialOutboundResponse : StatusResponseBase
    {
        private DialOutboundResponseBase _response;

        [JsonProperty("response")]
        public DialOutboundResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public DialOutboundResponse()
        {
            // The field starts null, so this always creates an empty body; a reply without
            // "response" leaves response non-null, so readers need no null check.
            if (response == null)
            {
                response = new DialOutboundResponseBase();
            }
        }
    }
}
