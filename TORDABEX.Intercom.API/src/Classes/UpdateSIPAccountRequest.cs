/*
 * Wraps the SIP account update body under the "request" JSON key and creates an empty
 * UpdateSIPAccountRequestBase at construction, so callers can set its fields without a null check.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class UpdateSIPAccountRequest
    {
        private UpdateSIPAccountRequestBase _request;
        [JsonProperty("request")]
        public UpdateSIPAccountRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public UpdateSIPAccountRequest()
        {
            if (request == null)
            {
                request = new UpdateSIPAccountRequestBase();
            }
        }
    }
}
