/*
 * Wraps a PlayPromptByOrgRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class PlayPromptByOrgRequest
    {
        private PlayPromptByOrgRequestBase _request;

        [JsonProperty("request")]
        public PlayPromptByOrgRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public PlayPromptByOrgRequest()
        {
            // The backing field is null whenever the constructor runs, so each instance starts
            // with an empty body and "request" serializes as an object instead of null.
            if (request == null)
            {
                request = new PlayPromptByOrgRequestBase();
            }
        }
    }
}
