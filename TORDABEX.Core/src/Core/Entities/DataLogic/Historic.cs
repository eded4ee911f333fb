/*
 * Serializable record with the same fields as RawData plus a HistorificationDate, marked for
 * DataContract, Json.NET and binary serialization; it holds no logic.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TORDABEX.Core.Entities.DataLogic
{
    /// <summary>
    /// <para>Representa un registro de historico</para>
    /// </summary>
    [Serializable]
    [DataContract]
    [JsonObject]
    public class Historic
    {

        [DataMember]
        [JsonProperty]
        public Guid Id { get; set; }

        [DataMember]
        [JsonProperty]
        public Guid OperationId { get; set; }

        [DataMember]
        [JsonProperty]
        public string DataType { get; set; }

        [DataMember]
        [JsonProperty]
        public DateTime RecordDate { get; set; }

        [DataMember]
        [JsonProperty]
        public byte[] Raw { get; set; }

        [DataMember]
        [JsonProperty]
        public string Tags { get; set; }


        /// <summary>
        /// This is separate from RecordDate, and nothing here sets either value, so whoever builds
        /// a Historic must fill both.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public DateTime HistorificationDate { get; set; }
    }
}
