/*
 * Reply for a hangup: the body is read from the JSON key "response", while the remaining members
 * are inherited from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class HangupResponse : StatusResponseBase
    {
        private HangupResponseBase _response;

        [JsonProperty("response")]
        public HangupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public HangupResponse()
        {
            // The field starts null, so this always seeds an empty body; if the reply omits
            // "response", response is still an object rather than null.
            if (response == null)
            {
                response = new HangupResponseBase();
            }
        }
    }
}
