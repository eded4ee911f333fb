/*
 * JSON body of a paging-group update reply, holding one flag read from the key "need_apply".
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class UpdatePaginggroupResponseBase
    {
        private String _need_apply;

        /// <summary>
        /// Kept as a string, so the reply's text is stored without conversion to a boolean.
        /// </summary>
        [JsonProperty("need_apply")]
        public String Need_Apply
        {
            get { return _need_apply; }
            set { _need_apply = value; }
        }
    }
}
