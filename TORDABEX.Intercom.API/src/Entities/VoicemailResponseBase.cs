/*
 * JSON body for voicemail settings, holding the values read from the keys "vm_attach" and
 * "vm_reserve".
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class VoicemailResponseBase
    {
        /// <summary>
        /// Typed as object, so whatever JSON value arrives is stored without conversion; callers
        /// must check its runtime type before using it.
        /// </summary>
        private object _vm_attach;
        private object _vm_reserve;

        [JsonProperty("vm_attach")]
        public object Vm_Attach
        {
            get { return _vm_attach; }
            set { _vm_attach = value; }
        }

        [JsonProperty("vm_reserve")]
        public object Vm_Reserve
        {
            get { return _vm_reserve; }
            set { _vm_reserve = value; }
        }
    }
}
