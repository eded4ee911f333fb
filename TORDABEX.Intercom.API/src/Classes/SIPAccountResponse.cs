/*
 * Receives the SIP account reply under the "response" key on top of StatusResponseBase; the
 * constructor fills in an empty GetSIPAccountResponseBase, so a fresh instance needs no null
 * check.
 */
namespace TORDABEX.Intercom.API.Classes
{
    using Newtonsoft.Json;
    using TORDABEX.Intercom.API.Entities;
    using System;

    [Serializable]
    public class SIPAccountResponse : StatusResponseBase
    {
        private GetSIPAccountResponseBase _response;
        [JsonProperty("response")]
        public GetSIPAccountResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public SIPAccountResponse()
        {
            if(response == null)
            {
                response = new GetSIPAccountResponseBase();
            }
        }
    }
}
