/*
 * Wraps the paging-group update body under the "request" JSON key and builds an empty
 * UpdatePaginggroupRequestBase first, so callers can set its fields directly.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;

namespace TORDABEX.Intercom.API.Classes
{
    public class UpdatePaginggroupRequest
    {
        private UpdatePaginggroupRequestBase _request;
        [JsonProperty("request")]
        public UpdatePaginggroupRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }
        public UpdatePaginggroupRequest()
        {
            if (request == null)
            {
                request = new UpdatePaginggroupRequestBase();
            }
        }
    }
}
