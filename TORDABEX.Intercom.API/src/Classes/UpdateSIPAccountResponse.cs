/*
 * Receives the SIP account update reply: the StatusResponseBase members plus a "response" object,
 * which the constructor creates empty so it stays non-null when the reply leaves that key out.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class UpdateSIPAccountResponse : StatusResponseBase
    {
        private UpdateSIPAccountResponseBase _response;
        [JsonProperty("response")]
        public UpdateSIPAccountResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public UpdateSIPAccountResponse()
        {
            if (response == null)
            {
                response = new UpdateSIPAccountResponseBase();
            }
        }
    }
}
