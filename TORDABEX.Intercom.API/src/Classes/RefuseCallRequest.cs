/*
 * Wraps a RefuseCallRequestBase body as the single JSON member "request", so serializing produces
 * an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class RefuseCallRequest
    {
        private RefuseCallRequestBase _request;

        [JsonProperty("request")]
        public RefuseCallRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public RefuseCallRequest()
        {
            // The field is null at this point, so every new instance carries an empty body and
            // "request" serializes as an object, not null.
            if (request == null)
            {
                request = new RefuseCallRequestBase();
            }
        }
    }
}
