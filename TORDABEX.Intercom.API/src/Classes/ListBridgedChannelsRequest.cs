/*
 * Wraps a ListBridgedChannelsRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class ListBridgedChannelsRequest
    {
        private ListBridgedChannelsRequestBase _request;

        [JsonProperty("request")]
        public ListBridgedChannelsRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ListBridgedChannelsRequest()
        {
            // The backing field is null at this point, so every new instance gets an empty body
            // and "request" serializes as an object rather than null, which keeps the JSON shape
            // fixed.
            if (request == null)
            {
                request = new ListBridgedChannelsRequestBase();
            }
        }
    }
}
