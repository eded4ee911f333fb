/*
 * Reply for dialing a ring group: the body is mapped from the JSON key "response", with the
 * remaining members inherited from StatusResponseBase.
 */
using Newtonsoft.Json;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    public class DialRinggroupResponse : StatusResponseBase
    {
        private DialRinggroupResponseBase _response;

        [JsonProperty("response")]
        public DialRinggroupResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public DialRinggroupResponse()
        {
            // The field starts null, so an empty body is always seeded; if the reply lacks
            // "response", response stays this empty object instead of null.
            if (response == null)
            {
                response = new DialRinggroupResponseBase();
            }
        }
    }
}
