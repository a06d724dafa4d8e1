using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Medium
{
    /// <summary>Turns plot actions and player inputs into sequences of engine actions, by bindings.json</summary>
    public class Database
    {
        readonly ExperienceManager.Sequencer sequencer;
        List<string> offered = new List<string>();

        public Database()
        {
            // CodeBase is a URI, so LocalPath turns it into a file path; bindings.json is looked
            // up beside the assembly, not in the working directory.
            string folder = Path.GetDirectoryName(new Uri(typeof(Database).Assembly.CodeBase).LocalPath);
            sequencer = new ExperienceManager.JsonReader().Parse(Path.Combine(folder, "bindings.json"), out string player);
        }

        public void Initialize(List<string> actions)
        {
            // Clearing the offered choices makes the next Update enable every current choice
            // again.
            offered.Clear();
        }

        /// <returns>the sequence of a plot action, null when no operator binds it</returns>
        public Sequence Get(string action)
        {
            IEnumerable<string> actions = sequencer.Fetch(action, out int primary);
            return actions == null ? null : new Sequence(action, actions, primary);
        }

        /// <returns>the sequence of the available player action that the input chooses, else the input passed back to the engine; null for an input that is no action</returns>
        public Sequence Get(string input, List<string> playerActions)
        {
            // An input without "(", such as "input Key Inventory", is not an action.
            if (!input.Contains("(")) return null;
            // The choice is everything after the first space: "input take(Sword)" gives
            // "take(Sword)". Quotes are stripped on both sides, so sit(Home.Chair) matches
            // sit(Player, 'Home.Chair').
            string choice = input.Substring(input.IndexOf(' ') + 1), unquoted = choice.Replace("'", string.Empty);
            string action = playerActions.FirstOrDefault(z => Choice(z).Replace("'", string.Empty) == unquoted);
            // An input that matches no available action becomes a one-action sequence named by the
            // whole input, with primary 0.
            return action != null ? Get(action) : new Sequence(input, new[] { choice }, 0);
        }

        /// <returns>the engine actions that offer the new player actions and withdraw the gone ones</returns>
        public List<string> Update(List<string> playerActions)
        {
            List<string> choices = playerActions.Select(Choice).ToList();
            // Enables come before disables in the returned list.
            List<string> run = choices.Except(offered).Select(z => "EnableIcon(" + z + ")")
                .Concat(offered.Except(choices).Select(z => "DisableIcon(" + z + ")")).ToList();
            // Choices are kept in choice form, so later diffs compare like with like.
            offered = choices;
            return run;
        }

        /// <summary>The player action as the player chooses it, without its first argument: take(Player, Sword) is take(Sword)</summary>
        private static string Choice(string action)
        {
            int open = action.IndexOf('('), comma = action.IndexOf(',');
            // "take(Player, Sword)" gives "take(" + "Sword)"; with no comma, "clap(Bob)" gives
            // "clap()".
            return action.Substring(0, open + 1) + (comma < 0 ? ")" : action.Substring(comma + 1).TrimStart());
        }
    }
}
