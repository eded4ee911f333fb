/*
 * Wraps a ListExtensionGroupRequestBase body as the single JSON member "request", so serializing
 * produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class ListExtensionGroupRequest
    {
        private ListExtensionGroupRequestBase _request;

        [JsonProperty("request")]
        public ListExtensionGroupRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ListExtensionGroupRequest()
        {
            // The field is always null in the constructor, so each new instance starts with an
            // empty body and "request" serializes as an object instead of null.
            if (request == null)
            {
                request = new ListExtensionGroupRequestBase();
            }
        }
    }
}
