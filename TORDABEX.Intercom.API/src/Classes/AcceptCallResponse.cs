/*
 * Typed reply for accepting a call: the body sits under the JSON key "response", and any other
 * members come from the StatusResponseBase parent.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class AcceptCallResponse : StatusResponseBase
    {
        private AcceptCallResponseBase _response;

        [JsonProperty("response")]
        public AcceptCallResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public AcceptCallResponse()
        {
            // The field starts null, so this always seeds an empty body; if a reply omits
            // "response", readers still get an object instead of null.
            if (response == null)
            {
                response = new AcceptCallResponseBase();
            }
        }
    }
}
