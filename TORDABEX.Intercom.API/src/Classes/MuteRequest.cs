/*
 * Wraps a MuteRequestBase body as the single JSON member "request", so serializing produces an
 * object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class MuteRequest
    {
        private MuteRequestBase _request;

        [JsonProperty("request")]
        public MuteRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public MuteRequest()
        {
            // The field is always null in the constructor, so a fresh instance gets an empty body
            // and serializes "request" as an object, not null.
            if (request == null)
            {
                request = new MuteRequestBase();
            }
        }
    }
}
