/*
 * Reply for listing paging groups: the body is mapped from the JSON key "response", while other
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
    public class ListPaginggroupResponse: StatusResponseBase
    {
        private ListPaginggroupResponseBase _response;

        [JsonProperty("response")]
        public ListPaginggroupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ListPaginggroupResponse()
        {
            // Always true during construction, so an empty body is created; if the reply omits
            // "response", response remains this object, so callers can skip a null check.
            if (response == null)
            {
                response = new ListPaginggroupResponseBase();
            }
        }
    }
}
