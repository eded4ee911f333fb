/*
 * Wraps a HangupRequestBase body as the single JSON member "request", so serializing produces an
 * object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class HangupRequest
    {
        private HangupRequestBase _request;

        [JsonProperty("request")]
        public HangupRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public HangupRequest()
        {
            // The field is always null in the constructor, so a fresh instance carries an empty
            // body and serializes "request" as an object rather than null.
            if (request == null)
            {
                request = new HangupRequestBase();
            }
        }
    }
}
