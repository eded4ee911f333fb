/*
 * Reply for adding a paging group: the body is read from the JSON key "response", and the
 * remaining members are inherited from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class AddPaginggroupResponse : StatusResponseBase
    {
        private AddPaginggroupResponseBase _response;

        [JsonProperty("response")]
        public AddPaginggroupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public AddPaginggroupResponse()
        {
            // The field is null when construction begins, so an empty body is always created; a
            // reply without a "response" key leaves this empty object in place.
            if (response == null)
            {
                response = new AddPaginggroupResponseBase();
            }
        }
    }
}
