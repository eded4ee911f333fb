/*
 * Wraps a MulticastPagingHangupRequestBase body as the single JSON member "request", so
 * serializing produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class MulticastPagingHangupRequest
    {
        private MulticastPagingHangupRequestBase _request;

        [JsonProperty("request")]
        public MulticastPagingHangupRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public MulticastPagingHangupRequest()
        {
            // The backing field is null whenever the constructor runs, so each instance gets an
            // empty body and "request" serializes as an object, not null.
            if (request == null)
            {
                request = new MulticastPagingHangupRequestBase();
            }
        }
    }
}
