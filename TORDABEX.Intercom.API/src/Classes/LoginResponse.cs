/*
 * Receives the login reply: the StatusResponseBase members plus a "response" object, which the
 * constructor creates empty so it stays non-null when the reply leaves that key out.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class LoginResponse : StatusResponseBase
    {
        private LoginResponseBase _response;
        [JsonProperty("response")]
        public LoginResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public LoginResponse()
        {
            if (response == null)
            {
                response = new LoginResponseBase();    
            }
        }
    }
}
