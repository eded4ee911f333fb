/*
 * Serializable routine record that names a main CommandData by MainCommandDataId, with input,
 * name, description and availability strings and a Concurrency count.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;


namespace TORDABEX.Core.Entities.DataLogic
{
    [Serializable]
    [DataContract]
    [JsonObject]
    public class Routine
    {

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid MainCommandDataId { get; set; }

        [DataMember]
        public string Input { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Availability { get; set; }

        [DataMember]
        public int Concurrency { get; set; }

    }
}
