/*
 * Records what was chosen at one protocol step by copying an ElegibleAction's name, title and
 * description and keeping the selected options, stamped with UTC time at construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    [KnownType(typeof(ElegibleAction))]        
    [KnownType(typeof(ElegibleOption))]
    public class ActionResult
    {
        public ActionResult() {;}
        public ActionResult(string name, string title, string info = "") { Name = name; Title = title; Description = info; }
        /// <summary>
        /// A null action throws; null options keep the empty default list, and a given list is
        /// stored by reference.
        /// </summary>
        public ActionResult(ElegibleAction action, List<ElegibleOption> options = null) { Name = action.Name; Title = action.Title; Description = action.Description; if(options != null) Selections = options; }
        [DataMember]
        public string Name = "";
        [DataMember]
        public string Description = "";
        [DataMember]
        public string Title = "";
        [DataMember]
        public DateTime RecordStamp = DateTime.UtcNow;
        [DataMember]
        public List<ElegibleOption> Selections = new List<ElegibleOption>();

    }
}
