/*
 * Serializable code-and-description record tied to a general configuration, marked for
 * Newtonsoft.Json, DataContract and binary serialization. Visible and ReadOnly hide and lock the
 * two integer keys, while Code and Description stay shown and editable.
 */
using System;
using TORDABEX.Core.Configuration.Attributes;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Configuration.Protocol
{
    [Serializable]
    [DataContract]
    [Newtonsoft.Json.JsonObject]
    public class AlarmResult
    {
        [Newtonsoft.Json.JsonProperty]
        [DataMember]
        [Visible(false)]
        [ReadOnly(true)]
        public int Id { get; set; }

        [Newtonsoft.Json.JsonProperty]
        [DataMember]
        [Visible(true)]
        [ReadOnly(false)]
        public string Code { get; set; }

        [Newtonsoft.Json.JsonProperty]
        [DataMember]
        [Visible(true)]
        [ReadOnly(false)]
        public string Description { get; set; }
        /// <summary>
        /// Links the record to its parent general configuration, and like Id it is hidden and
        /// read-only.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        [DataMember]
        [Visible(false)]
        [ReadOnly(true)]
        public int GeneralConfigurationId { get; set; }
    }
}
