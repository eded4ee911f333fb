/*
 * Wraps a GetSIPAccountRequestBase body, a type named differently from this class, as the single
 * JSON member "request"; serializing produces {"request": {...}}.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class SIPAccountRequest
    {
        private GetSIPAccountRequestBase _request;

        [JsonProperty("request")]
        public GetSIPAccountRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public SIPAccountRequest()
        {
            // The field is always null in the constructor, so each fresh instance gets an empty
            // body and "request" serializes as an object, not null.
            if (request == null)
            {
                request = new GetSIPAccountRequestBase();
            }
        }
    }
}
