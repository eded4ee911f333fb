/*
 * Receives the paging-group update reply: the StatusResponseBase members plus a "response" object,
 * which the constructor creates empty so it stays non-null when the reply leaves that key out.
 */
using Newtonsoft.Json;
using TORDABEX.Intercom.API.Entities;
using System;

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class UpdatePaginggroupResponse : StatusResponseBase
    {
        private UpdatePaginggroupResponseBase _response;
        [JsonProperty("response")]
        public UpdatePaginggroupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }
        public UpdatePaginggroupResponse()
        {
            if (response == null)
            {
                response = new UpdatePaginggroupResponseBase();
            }
        }
    }
}
