using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;


namespace TORDABEX.Core.Entities.DataLogic
{
	/// <summary>
	/// Step in a command graph. NextCommands and OnErrorCommands hold Guid strings separated by
	/// '|'.
	/// </summary>
	[Serializable]
	[DataContract]
	[JsonObject]
	public class CommandData
	{
		[DataMember]
		[JsonProperty]
		public Guid Id { get; set; }

		[DataMember]
		[JsonProperty]
		public string Precondition { get; set; }

		[DataMember]
		[JsonProperty]
		public string NextCommands { get; set; }

		[DataMember]
		[JsonProperty]
		public string OnErrorCommands { get; set; }

		[DataMember]
		[JsonProperty]
		public string Alias { get; set; }

		[DataMember]
		[JsonProperty]
		public int Timeout { get; set; }

		[DataMember]
		[JsonProperty]
		public string Tags { get; set; }

		[DataMember]
		[JsonProperty]
		public string SnippetName { get; set; }

		public List<Guid> Nextings
		{
			get
			{
				List<Guid> result = new List<Guid>();
				// Both lists are read together, with no difference made between success and error
				// steps. A null list reads as empty. Example: "a|" and "b" give "a|b".
				string text = (NextCommands ?? "").TrimEnd('|') + "|" + (OnErrorCommands ?? "").TrimEnd('|');
				text = text.TrimEnd('|').TrimStart('|');
				if (string.IsNullOrEmpty(text))
				{
					return result;
				}
				// An empty entry, such as the one in "a||b", or text that is not a Guid makes the
				// Guid constructor throw.
				return (from r in text.Split('|')
						select new Guid(r)).ToList();
			}
		}
	}
}
