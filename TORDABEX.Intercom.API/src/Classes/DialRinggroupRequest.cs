/*
 * Wraps a DialRinggroupRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class DialRinggroupRequest
    {
        private DialRinggroupRequestBase _request;

        [JsonProperty("request")]
        public DialRinggroupRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public DialRinggroupRequest()
        {
            // The field is null when construction starts, so each instance gets an empty body and
            // "request" serializes as an object rather than null.
            if (request == null)
            {
                request = new DialRinggroupRequestBase();
            }
        }
    }
}
