/*
 * Wraps the unmute body under the "request" JSON key and creates an empty UnmuteRequestBase at
 * construction, so callers can set its fields directly.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;

namespace TORDABEX.Intercom.API.Classes
{
    public class UnmuteRequest
    {
        private UnmuteRequestBase _request;
        [JsonProperty("request")]
        public UnmuteRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }
        public UnmuteRequest()
        {
            if (request == null)
            {
                request = new UnmuteRequestBase();
            }
        }
    }
}
