/*
 * Protocol result with a record time, protocol name, reason, user, observations and a map from
 * action keys to chosen options. StringedRecords and ToString render it as text. AsNew turns it
 * into a ProtocolResult by looking each key up as an action in a given Protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORDABEX.Core.Entities.Detached
{
	[Serializable]
	public class ProtocolResultOld
	{
		/// <summary>
		/// Defaults to the UTC time at which the object is created.
		/// </summary>
		public DateTime RecordDate = DateTime.UtcNow;

		public string ProtocolName;

		public string Reason;

		public string User;

		public string Observations;

		public Dictionary<string, List<ElegibleOption>> Records = new Dictionary<string, List<ElegibleOption>>();

		public string StringedRecords
		{
			get
			{
				string text = "";
				foreach (KeyValuePair<string, List<ElegibleOption>> record in Records)
				{
					// The protocol-name prefix is cut from the key: for protocol "AB", "AB|Bx" shows as "Bx".
					string prefix = ProtocolName + "|";
					text = text + " >> " + (record.Key.StartsWith(prefix) ? record.Key.Substring(prefix.Length) : record.Key) + ": {" + string.Join(" | ", record.Value.Select((ElegibleOption o) => o.Caption).ToList()) + "}";
				}
				return text;
			}
		}

		public override string ToString()
		{
			// RecordDate uses the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss, with no time zone
			// mark.
			return "[" + ProtocolName + "];[" + RecordDate.ToString("s") + "];[" + User + "];[" + Reason + "];[" + StringedRecords + "];[" + Observations + "]";
		}

		public ProtocolResult AsNew(Protocol proto)
		{
			ProtocolResult protocolResult = new ProtocolResult
			{
				Observations = Observations,
				ProtocolName = proto.Name,
				RecordDate = RecordDate,
				Reason = Reason,
				User = User
			};
			// Keys lose the protocol-name prefix the same way as in StringedRecords. A key whose
			// action the given protocol can't find is dropped, and the result takes proto.Name,
			// not this ProtocolName.
			string prefix = ProtocolName + "|";
			foreach (KeyValuePair<string, List<ElegibleOption>> record in Records)
			{
				ElegibleAction action = proto.GetAction(record.Key.StartsWith(prefix) ? record.Key.Substring(prefix.Length) : record.Key);
				if (action != null)
				{
					protocolResult.Records.Add(new ActionResult(action, record.Value));
				}
			}
			return protocolResult;
		}
	}
}
