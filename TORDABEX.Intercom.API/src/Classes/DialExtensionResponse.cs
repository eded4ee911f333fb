/*
 * Reply for dialing an extension: the body comes from the JSON key "response", and the other
 * members are inherited from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class DialExtensionResponse : StatusResponseBase
    {
        private DialExtensionResponseBase _response;

        [JsonProperty("response")]
        public DialExtensionResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public DialExtensionResponse()
        {
            // Always true during construction, so an empty body is seeded; if the reply has no
            // "response" key, readers get this empty object instead of null.
            if (response == null)
            {
                response = new DialExtensionResponseBase();
            }
        }
    }
}
