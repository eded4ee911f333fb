/*
 * Reply for listing extension groups: the body comes from the JSON key "response", and any other
 * members are inherited from the StatusResponseBase parent.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ListExtensionGroupResponse : StatusResponseBase
    {
        private ListExtensionGroupResponseBase _response;

        [JsonProperty("response")]
        public ListExtensionGroupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ListExtensionGroupResponse()
        {
            // Always true on construction, so an empty body is created; when the reply omits
            // "response", readers get this empty object instead of null and need no null check.
            if (response == null)
            {
                response = new ListExtensionGroupResponseBase();
            }
        }
    }
}
