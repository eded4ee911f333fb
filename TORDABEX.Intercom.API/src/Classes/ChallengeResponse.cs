/*
 * Reply for the challenge step: its body is mapped from the JSON key "response", while other
 * members are inherited from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ChallengeResponse : StatusResponseBase
    {
        private ChallengeResponseBase _response;

        [JsonProperty("response")]
        public ChallengeResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ChallengeResponse()
        {
            // The field starts null, so an empty body is always created; a reply that omits
            // "response" leaves response as this empty object rather than null.
            if (response == null)
            {
                response = new ChallengeResponseBase();
            }
        }
    }
}
