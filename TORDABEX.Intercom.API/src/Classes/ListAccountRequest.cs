/*
 * Wraps a GetListAccountRequestBase body, a type named differently from this class, as the single
 * JSON member "request"; serializing produces {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class ListAccountRequest
    {
        private GetListAccountRequestBase _request;

        [JsonProperty("request")]
        public GetListAccountRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ListAccountRequest()
        {
            // The field is null whenever the constructor runs, so each instance starts with an
            // empty body and "request" serializes as an object, not null.
            if (request == null)
            {
                request = new GetListAccountRequestBase();
            }
        }
    }
}
