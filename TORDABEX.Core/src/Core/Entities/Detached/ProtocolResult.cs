/*
 * Outcome of running a protocol: when, by whom, why, the ActionResult records and observations.
 * ToString flattens these into one line of bracketed fields separated by semicolons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using TORDABEX.Core.Entities.Notifications;
using TORDABEX.Utils;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    [KnownType(typeof(ActionResult))]
    public class ProtocolResult
    {
        public DateTime RecordDate = DateTime.UtcNow; // Fecha de grabación
        public List<ActionResult> Records = new List<ActionResult>();
        public string ProtocolName;
        public string Reason;
        public string User;

        public string Observations;

        public string StringedRecords
        {
            get
            {
                string text = "";
                // Records are taken in RecordStamp order. For example, a record titled "Check"
                // with captions A and B adds " >> Check: {A | B}".
                foreach (var r in Records.OrderBy(f => f.RecordStamp))
                {
                    text += " >> " + r.Title + ": {" + string.Join(" | ", r.Selections.Select(o => o.Caption).ToList()) + "}";

                }
                return (text);
            }
        }

        public override string ToString()
        {
            // Format "s" gives yyyy-MM-ddTHH:mm:ss. Null string fields concatenate as empty,
            // leaving "[]" in their place.
            return ("[" + ProtocolName + "];[" + RecordDate.ToString("s") + "];[" + User + "];[" + Reason + "];[" + StringedRecords + "];[" + Observations + "]");
        }
        
    }
}
