/*
 * Wraps a DialOutboundTwoRequestBase body as the single JSON member "request", and is marked
 * Serializable; serializing produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class DialOutboundTwoRequest
    {
        private DialOutboundTwoRequestBase _request;

        [JsonProperty("request")]
        public DialOutboundTwoRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public DialOutboundTwoRequest()
        {
            // The field is always null inside the constructor, so an empty body is always created
            // and a fresh instance serializes "request" as an object rather than null.
            if (request == null)
            {
                request = new DialOutboundTwoRequestBase();
            }
        }
    }
}
