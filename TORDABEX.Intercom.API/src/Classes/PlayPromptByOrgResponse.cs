/*
 * Reply for playing a prompt: the body is mapped from the JSON key "response", and any other
 * members are inherited from the StatusResponseBase parent.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class PlayPromptByOrgResponse : StatusResponseBase
    {
        private PlayPromptByOrgResponseBase _response;

        [JsonProperty("response")]
        public PlayPromptByOrgResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public PlayPromptByOrgResponse()
        {
            // Always true on construction, so an empty body is created; when the reply omits
            // "response", readers get this empty object instead of null and need no null check.
            if (response == null)
            {
                response = new PlayPromptByOrgResponseBase();
            }
        }
    }
}
