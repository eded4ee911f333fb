/*
 * Reply for applying changes: the body is mapped from the JSON key "response", and other members
 * come from the StatusResponseBase parent class.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ApplyChangesResponse : StatusResponseBase
    {
        private ApplyChangesResponseBase _response;

        [JsonProperty("response")]
        public ApplyChangesResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ApplyChangesResponse()
        {
            // Always true on construction, so an empty body is created; when a reply lacks
            // "response", callers can still read response without a null check.
            if (response == null)
            {
                response = new ApplyChangesResponseBase();
            }
        }
    }
}
