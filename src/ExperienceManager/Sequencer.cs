/*
 * Holds named operators and expands a call text into the matching operator's concrete action
 * strings, substituting arguments by position. Fetch also reports that operator's primary index,
 * or -1 when no operator has the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ExperienceManager
{
    public class Sequencer
    {
        List<Operator> operators;
        public Sequencer()
        {
            this.operators = new List<Operator>();
        }
        internal void Add(Operator op)
        {
            operators.Add(op);
        }

        internal bool? IsPrimaryAction(string name, string action)
        {
            // Null when no operator has this name; otherwise whether its primary equals the given
            // action.
            return operators.FirstOrDefault(z => z.name.Equals(name))?.primary.Equals(action);
        }

        internal IEnumerable<string> Fetch(string msg, out int primary)
        {
            ///
            /// Replace: i -> Primitive( j, k,....)” with “name(i, j, k,...)”
            /// Replace occurrences of i -> Primitive( j, k,....)” to use parameter sequence directly
            
            MatchCollection mc = Regex.Matches(msg, "([A-Za-z0-9]+|'[^']*')");
            var args = new List<string>();
            for (int i = 1; i < mc.Count; i++)
            {
                args.Add(mc[i].Value);
            }//This code takes: "john -> G(S,'John')" and produces: "john", "G","S", "'John'"
            // The first token is the operator name; input with no tokens makes mc[0] throw.
            return Fetch(mc[0].Value, args, out primary);
        }

        private IEnumerable<string> Fetch(string name, List<string> args, out int primary)
        {
            var op = operators.FirstOrDefault(z => z.name.Equals(name));
            if (op == null)
            {
                primary = -1;
                return null;
            }
            primary = op.primaryIndex;
            // Each action's args index the caller's argument list: with args G,S, indices 1,0 give
            // name(S,G). Select is deferred, so a bad index throws only on enumeration.
            return op.actions.Select(action => 
            string.Format("{0}({1})",
            action.name,
            string.Join(",", action.args.Select(arg => args[arg])))
            );
        }
    }
}
