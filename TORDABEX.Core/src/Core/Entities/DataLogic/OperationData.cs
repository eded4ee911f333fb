/*
 * Serializable record linking one operation to a CommandData by CommandDataId, with thread and
 * client ids, queued and resolved times, and a result string; it has no logic of its own.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TORDABEX.Core.Entities.DataLogic
{
	[Serializable]
	[DataContract]
	[JsonObject]
	public class OperationData
	{
		[DataMember]
		[JsonProperty]
		public Guid Id { get; set; }

		[DataMember]
		[JsonProperty]
		public Guid CommandDataId { get; set; }

		[DataMember]
		[JsonProperty]
		public Guid ThreadId { get; set; }

		[DataMember]
		[JsonProperty]
		public Guid ClientId { get; set; }

		[DataMember]
		[JsonProperty]
		public DateTime QeuedDateTime { get; set; }

		[DataMember]
		[JsonProperty]
		public DateTime ResolvedDateTime { get; set; }

		[DataMember]
		[JsonProperty]
		public string Result { get; set; }
	}
}
