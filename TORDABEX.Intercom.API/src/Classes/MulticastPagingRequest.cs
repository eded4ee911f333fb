/*
 * Wraps a MulticastPagingRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class MulticastPagingRequest
    {
        private MulticastPagingRequestBase _request;

        [JsonProperty("request")]
        public MulticastPagingRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public MulticastPagingRequest()
        {
            // The field is null at this point, so every new instance starts with an empty body and
            // "request" serializes as an object rather than null.
            if (request == null)
            {
                request = new MulticastPagingRequestBase();
            }
        }
    }
}
