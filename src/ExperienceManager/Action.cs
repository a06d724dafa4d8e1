/*
 * One bound action: its name, its integer arguments, and whether it is the primary action of its
 * operator.
 */
using System;
using System.Collections.Generic;

namespace ExperienceManager {
    public class Action {
        internal string name { get; private set; }
        internal List<int> args { get; private set; }
        internal bool primary { get; private set; }

        public Action(string name, List<int> args, bool primary=false) {
            this.name = name;
            this.args = args;
            this.primary = primary;
        }
    }
}
