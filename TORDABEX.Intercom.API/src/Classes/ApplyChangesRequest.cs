/*
 * Wraps an ApplyChangesRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class ApplyChangesRequest
    {
        private ApplyChangesRequestBase _request;

        [JsonProperty("request")]
        public ApplyChangesRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ApplyChangesRequest()
        {
            // The field starts null in every constructor call, so each instance gets an empty body
            // and "request" serializes as an object instead of null.
            if (request == null)
            {
                request = new ApplyChangesRequestBase();
            }
        }
    }
}
