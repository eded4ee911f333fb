/*
 * Reply for the second outbound dial form: the body is read from the JSON key "response", and the
 * other members come from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class DialOutboundTwoResponse : StatusResponseBase
    {
        private DialOutboundTwoResponseBase _response;

        [JsonProperty("response")]
        public DialOutboundTwoResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public DialOutboundTwoResponse()
        {
            // Always true on construction, so an empty body is seeded; when a reply omits
            // "response", callers still get an object and can read it without a null check.
            if (response == null)
            {
                response = new DialOutboundTwoResponseBase();
            }
        }
    }
}
