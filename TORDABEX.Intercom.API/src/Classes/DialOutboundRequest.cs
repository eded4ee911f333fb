/*
 * Wraps a DialOutboundRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class DialOutboundRequest
    {
        private DialOutboundRequestBase _request;

        [JsonProperty("request")]
        public DialOutboundRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public DialOutboundRequest()
        {
            // The backing field is null at this point, so every new instance starts with an empty
            // body and "request" serializes as an object, not null.
            if (request == null)
            {
                request = new DialOutboundRequestBase();
            }
        }
    }
}
