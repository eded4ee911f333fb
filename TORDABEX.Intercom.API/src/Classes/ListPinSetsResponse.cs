/*
 * Reply for listing PIN sets: the body is read from the JSON key "response", and the remaining
 * members come from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ListPinSetsResponse: StatusResponseBase
    {
        private ListPinSetsResponseBase _response;

        [JsonProperty("response")]
        public ListPinSetsResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ListPinSetsResponse()
        {
            // The field starts null, so an empty body is always seeded; a reply lacking "response"
            // leaves response as this empty object, so readers need no null check.
            if (response == null)
            {
                response = new ListPinSetsResponseBase();
            }
        }
    }
}
