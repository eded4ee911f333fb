/*
 * Reply for fetching one paging group: the body is mapped from the JSON key "response", and the
 * other members come from the StatusResponseBase parent.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class GetPaginggroupResponse : StatusResponseBase
    {
        private GetPaginggroupResponseBase _response;

        [JsonProperty("response")]
        public GetPaginggroupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }
        public GetPaginggroupResponse()
        {
            // Always true at construction, so an empty body is created; a reply without "response"
            // leaves response as this object, so readers need no null check.
            if (response == null)
            {
                response = new GetPaginggroupResponseBase();
            }
        }
    }
}
