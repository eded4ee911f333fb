/*
 * Receives the unhold reply: the StatusResponseBase members plus a "response" object, created
 * empty up front so it stays non-null even when the reply leaves that key out.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class UnholdResponse : StatusResponseBase
    {
        private UnholdResponseBase _response;
        [JsonProperty("response")]
        public UnholdResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public UnholdResponse()
        {
            if (response == null)
            {
                response = new UnholdResponseBase();
            }
        }
    }
}
