/*
 * Reply for muting: the body is read from the JSON key "response", while the remaining members are
 * inherited from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class MuteResponse : StatusResponseBase
    {
        private MuteResponseBase _response;

        [JsonProperty("response")]
        public MuteResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public MuteResponse()
        {
            // The field starts null, so an empty body is always seeded; if the reply lacks
            // "response", response is still an object rather than null.
            if (response == null)
            {
                response = new MuteResponseBase();
            }
        }
    }
}
