/*
 * JSON body of a SIP account update reply, holding the returned extension details under the key
 * "extension".
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class UpdateSIPAccountResponseBase
    {
        private ExtensionResponseBase _extension;

        [JsonProperty("extension")]
        public ExtensionResponseBase Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }

        public UpdateSIPAccountResponseBase()
        {
            // Extension is always null here, so an empty ExtensionResponseBase is created; if the
            // reply omits "extension", callers still get an object instead of null.
            if (Extension == null)
            {
                Extension = new ExtensionResponseBase();
            }
        }

    }
}
