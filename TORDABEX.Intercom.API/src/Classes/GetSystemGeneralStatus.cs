/*
 * Wraps the general-status request and reply bodies for JSON: the request sits under the "request"
 * key, and the reply sits under "response" next to whatever StatusResponseBase contributes. Both
 * constructors create the inner object up front, so a new instance never holds null there, and a
 * deserialized reply that lacks the key keeps the empty default.
 */
namespace TORDABEX.Intercom.API.Classes
{
    using Newtonsoft.Json;
    using TORDABEX.Intercom.API.Entities;
    using System;

    public class SystemGeneralStatusRequest
    {
        private GetSystemGeneralStatusRequestBase _request;
        [JsonProperty("request")]
        public GetSystemGeneralStatusRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public SystemGeneralStatusRequest()
        {
            if (request == null)
            {
                request = new GetSystemGeneralStatusRequestBase();
            }
        }
    }
    [Serializable]
    public class SystemGeneralStatusResponse : StatusResponseBase
    {
        private GetSystemGeneralStatusResponseBase _response;
        [JsonProperty("response")]
        public GetSystemGeneralStatusResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public SystemGeneralStatusResponse()
        {
            if (response == null)
            {
                response = new GetSystemGeneralStatusResponseBase();
            }
        }
    }
}
