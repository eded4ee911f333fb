/*
 * Wraps a ListPinSetsRequestBase body as the single JSON member "request", so serializing produces
 * an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class ListPinSetsRequest
    {
        private ListPinSetsRequestBase _request;

        [JsonProperty("request")]
        public ListPinSetsRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ListPinSetsRequest()
        {
            // The backing field is null here, so every new instance starts with an empty body and
            // "request" serializes as an object, not null.
            if (request == null)
            {
                request = new ListPinSetsRequestBase();
            }
        }
    }
}
