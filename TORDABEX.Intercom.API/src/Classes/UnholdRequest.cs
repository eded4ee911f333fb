/*
 * Wraps the unhold body under the "request" JSON key and creates an empty UnholdRequestBase at
 * construction, so callers can set its fields directly.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;

namespace TORDABEX.Intercom.API.Classes
{
    public class UnholdRequest
    {
        private UnholdRequestBase _request;
        [JsonProperty("request")]
        public UnholdRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }
        public UnholdRequest()
        {
            if (request == null)
            {
                request = new UnholdRequestBase();
            }
        }
    }
}
