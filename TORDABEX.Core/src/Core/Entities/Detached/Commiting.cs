/*
 * Guards the step to a follow-up action: Commits returns Me when the selected values pass the
 * Inputables check, otherwise null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class Commiting
    {
        public Commiting() { ; }
        public Commiting(ElegibleAction me, List<string> inputables = null) { Me = me; if (inputables != null)  Inputables = inputables; }

        [DataMember]
        public ElegibleAction Me;
        [DataMember]
        public List<string> Inputables = new List<string>();

        public ElegibleAction Commits(List<string> values)
        {
            // An empty Inputables accepts anything. For example, with Inputables {a,b} the
            // selection {a} passes and {a,c} fails, while an empty selection always passes because
            // All is true on no items.
            Func<List<string>, bool> accepts = (a) => true;
            if (Inputables.Count() != 0)
                accepts = (a) => a.All(b => Inputables.Contains(b));

            if (accepts(values))
                return (Me);

            return (null);
        }
    }
}
