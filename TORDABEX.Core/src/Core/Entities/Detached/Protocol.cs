/*
 * Named protocol with a subject, tags and a root ElegibleAction; GetAction resolves an action by
 * name starting from that root.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class Protocol
    {
        public Protocol() { ;}
        [DataMember]
        public string Name;
        [DataMember]
        public string Subject;
        [DataMember]
        public ElegibleAction Action;
        [DataMember]
        public List<string> AssociatedTags = new List<string>();
 
        internal ElegibleAction GetAction(string name)
        {
            // Action must be set. A root match returns at once; otherwise FindAction searches with
            // a fresh visited list.
            if (Action.Name == name)
                return (Action);
            return Action.FindAction(name, new List<string>());
        }
    }
}
