using System.Collections.Generic;
using System.Linq;

namespace Medium
{
    /// <summary>The engine actions that perform one plot action, or one player input</summary>
    public class Sequence
    {
        readonly string name;
        readonly List<string> actions;
        bool fetched;

        /// <summary>The index of the action that commits the sequence when it starts</summary>
        public int primary { get; private set; }

        public Sequence(string name, IEnumerable<string> actions, int primary)
        {
            this.name = name;
            this.actions = actions.ToList();
            this.primary = primary;
        }

        /// <summary>
        /// The copy starts with fetched false, so its Next returns the actions again.
        /// </summary>
        public Sequence(Sequence sequence) : this(sequence.name, sequence.actions, sequence.primary) { }

        /// <summary>All of the actions on the first call, each waiting for its success; null after that</summary>
        public List<UnityAction> Next()
        {
            // A sequence yields its actions only once; null tells the caller it is used up.
            if (fetched) return null;
            fetched = true;
            // Every action starts as false, which means waiting for its success.
            return actions.Select(z => new UnityAction(z, false)).ToList();
        }

        public override string ToString()
        {
            return name;
        }
    }
}
