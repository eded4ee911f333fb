/*
 * Pairs the system-status request and reply bodies with their JSON envelopes: the request object
 * goes under "request", and the reply type extends StatusResponseBase with a "response" member.
 * Each constructor creates the inner object up front, so a fresh instance can be filled or read
 * without a null check.
 */
namespace TORDABEX.Intercom.API.Classes
{
    using Newtonsoft.Json;
    using TORDABEX.Intercom.API.Entities;
    using System;

    [Serializable]
    public class SystemStatusResponse : StatusResponseBase
    {
        private GetSystemStatusResponseBase _response;
        [JsonProperty("response")]
        public GetSystemStatusResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public SystemStatusResponse()
        {
            if (response == null)
            {
                response = new GetSystemStatusResponseBase();
            }
        }
    }
    public class SystemStatusRequest
    {
        private GetSystemStatusRequestBase _request;
        [JsonProperty("request")]
        public GetSystemStatusRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public SystemStatusRequest()
        {
            if (request == null)
            {
                request = new GetSystemStatusRequestBase();
            }
        }
    }
}
