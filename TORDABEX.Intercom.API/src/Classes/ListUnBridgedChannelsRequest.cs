/*
 * Wraps a ListUnBridgedChannelsRequestBase body as the single JSON member "request", so
 * serializing produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class ListUnBridgedChannelsRequest
    {
        private ListUnBridgedChannelsRequestBase _request;

        [JsonProperty("request")]
        public ListUnBridgedChannelsRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ListUnBridgedChannelsRequest()
        {
            // The field is always null in the constructor, so a fresh instance carries an empty
            // body and "request" serializes as an object instead of null, keeping the output shape
            // fixed.
            if (request == null)
            {
                request = new ListUnBridgedChannelsRequestBase();
            }
        }
    }
}
