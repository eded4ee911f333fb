/*
 * Reply for listing accounts: the body, typed GetListAccountResponseBase, is mapped from the JSON
 * key "response", and other members come from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ListAccountResponse : StatusResponseBase
    {
        private GetListAccountResponseBase _response;

        [JsonProperty("response")]
        public GetListAccountResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public ListAccountResponse()
        {
            // Always true during construction, so an empty body is created; a reply without
            // "response" leaves this empty object in place instead of null.
            if (response == null)
            {
                response = new GetListAccountResponseBase();
            }
        }
    }
}
