/*
 * A named operator with its ordered actions. Primary gives the name of its one primary action, or
 * null when there is none. More than one primary makes SingleOrDefault throw, and primaryIndex is
 * -1 when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExperienceManager
{
    public class Operator
    {
        public  string name { get; set; }
        public List<Action> actions { get;set; }
        public string primary { get { return actions.SingleOrDefault(z=>z.primary)?.name; } }

        public int primaryIndex{ get { return actions.FindIndex(z => z.primary); } }
    }
}
