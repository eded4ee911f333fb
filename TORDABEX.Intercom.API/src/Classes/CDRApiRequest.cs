/*
 * Wraps a CDRApiRequestBase body as the single JSON member "request", so serializing produces an
 * object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class CDRApiRequest
    {
        private CDRApiRequestBase _request;

        [JsonProperty("request")]
        public CDRApiRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public CDRApiRequest()
        {
            // The backing field is null here, so a new instance always carries an empty body and
            // serializes "request" as an object rather than null.
            if (request == null)
            {
                request = new CDRApiRequestBase();
            }
        }
    }
}
