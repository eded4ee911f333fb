/*
 * Wraps a ChallengeRequestBase body as the single JSON member "request", so serializing produces
 * an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class ChallengeRequest
    {
        private ChallengeRequestBase _request;

        [JsonProperty("request")]
        public ChallengeRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ChallengeRequest()
        {
            // The field is always null at construction, so this seeds an empty body and a fresh
            // instance serializes "request" as an object, not null.
            if (request == null)
            {
                request = new ChallengeRequestBase();
            }
        }
    }
}
