/*
 * Receives the unmute reply: the StatusResponseBase members plus a "response" object, created
 * empty up front so it stays non-null even when the reply leaves that key out.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class UnmuteResponse : StatusResponseBase
    {
        private UnmuteResponseBase _response;
        [JsonProperty("response")]
        public UnmuteResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public UnmuteResponse()
        {
            if (response == null)
            {
                response = new UnmuteResponseBase();
            }
        }
    }
}
