/*
 * Reply for refusing a call: the body comes from the JSON key "response", while the other members
 * are inherited from StatusResponseBase.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class RefuseCallResponse : StatusResponseBase
    {
        private RefuseCallResponseBase _response;

        [JsonProperty("response")]
        public RefuseCallResponseBase response
        {
            get { return _response; }
            set { _response = value; }
        }

        public RefuseCallResponse()
        {
            // The field starts null, so this always seeds an empty body; a reply without
            // "response" leaves response as this object rather than null.
            if (response == null)
            {
                response = new RefuseCallResponseBase();
            }
        }
    }
}
