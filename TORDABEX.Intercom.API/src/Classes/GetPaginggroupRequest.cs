/*
 * Wraps a GetPaginggroupRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class GetPaginggroupRequest
    {
        private GetPaginggroupRequestBase _request;

        [JsonProperty("request")]
        public GetPaginggroupRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public GetPaginggroupRequest()
        {
            // The backing field is null here, so every new instance starts with an empty body and
            // "request" serializes as an object, not null.
            if (request == null)
            {
                request = new GetPaginggroupRequestBase();
            }
        }
    }
}
