/*
 * Wraps a DialExtensionRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class DialExtensionRequest
    {
        private DialExtensionRequestBase _request;

        [JsonProperty("request")]
        public DialExtensionRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public DialExtensionRequest()
        {
            // The field is null whenever the constructor runs, so each instance starts with an
            // empty body and "request" serializes as an object rather than null.
            if (request == null)
            {
                request = new DialExtensionRequestBase();
            }
        }
    }
}
