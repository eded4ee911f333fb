/*
 * Wraps an AcceptCallRequestBase body as the single JSON member "request", so serializing produces
 * an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class AcceptCallRequest
    {
        private AcceptCallRequestBase _request;

        [JsonProperty("request")]
        public AcceptCallRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public AcceptCallRequest()
        {
            // The backing field is still null inside the constructor, so a fresh instance always
            // gets an empty body and serializes "request" as an object, not null.
            if (request == null)
            {
                request = new AcceptCallRequestBase();
            }
        }
    }
}
