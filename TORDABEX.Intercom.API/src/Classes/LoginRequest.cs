/*
 * Wraps the login body under the "request" JSON key, and both constructors create an empty
 * LoginRequestBase so its fields can be set right away.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;

namespace TORDABEX.Intercom.API.Classes
{
    public class LoginRequest
    {
        private LoginRequestBase _request;
        [JsonProperty("request")]
        public LoginRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public LoginRequest()
        {
            if (request == null)
            {
                request = new LoginRequestBase();    
            }
        }
        /// <summary>
        /// Builds the same default inner object as the parameterless constructor.
        /// </summary>
        public LoginRequest(string _challenge)
        {
            if (request == null)
            {
                request = new LoginRequestBase();
            }
        }

    }
}
