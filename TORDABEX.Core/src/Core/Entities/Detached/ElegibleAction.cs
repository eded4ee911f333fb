/*
 * Node in a graph of protocol steps. Each action offers options within a selection range and links
 * to follow-up actions through Commiting guards. NextAction picks the first guard that accepts a
 * selection, and FindAction searches the linked actions by name, depth-first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class ElegibleAction
    {
        public ElegibleAction() {; }
        public ElegibleAction(string name, string title, string info = "") { Name = name; Title = title; Description = info; }
        [DataMember]
        public string Name = "";
        [DataMember]
        public string Description = "";
        [DataMember]
        public string Title = "";
        [DataMember]
        public int MinSelection = 1;
        [DataMember]
        public int MaxSelection = 1;
        [DataMember]
        public List<ElegibleOption> Options = new List<ElegibleOption>();
        [DataMember]
        public List<Commiting> Commitings = new List<Commiting>();

        public ElegibleAction NextAction(List<string> selection)
        {
            // The evaluation is lazy, so it stops at the first accepting guard in list order and
            // returns null when none accepts.
            return (Commitings.Select(s => s.Commits(selection)).Where(a => a != null).FirstOrDefault());
        }

        public ElegibleAction FindAction(string name, List<string> stack)
        {
            // The shared list of visited names stops cycles. Because it is keyed by name and never
            // shrinks, an action whose name was already seen on any branch is skipped.
            if (stack.Contains(this.Name))
                return null;

            stack.Add(this.Name);
            if (this.Name == name)
                return this;

            // Follows each Commiting's Me in list order and returns the first match found.
            return Commitings.Select(c => c.Me.FindAction(name, stack)).Where(a => a != null).FirstOrDefault();
        }
    }
}
