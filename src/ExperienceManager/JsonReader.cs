/*
 * Loads a JSON bindings file into a Sequencer. It reads the "player" string, then builds one
 * Operator per "bindings" entry from its "operator" name and "actions" list. Each action takes a
 * "name", integer "arguments" and a primary flag.
 */
using System;
using System.Linq;

using System.IO;
using SimpleJSON;

namespace ExperienceManager
{
    public class JsonReader
    {
        internal Sequencer Parse(string path, out string player)
        {
            // CheckFile runs first, so a missing or non-JSON file throws before any parsing.
            return Parse(CheckFile(path), out player);
        }

        private Sequencer Parse(JSONNode node, out string player)
        {
            // The out parameter is filled from "player" before the bindings are read.
            player = node.AsObject["player"];

            Sequencer seq = new Sequencer();
            foreach (JSONNode o in node.AsObject["bindings"].AsArray)
            {
                // Each argument value is parsed with Int32.Parse, so a non-integer throws. Primary
                // is set from whether a "primary" entry is present, not from its value.
                seq.Add(new Operator()
                {
                    name = o["operator"].Value,
                    actions = o["actions"].AsArray.Select<Action, JSONObject>(y => 
                        new Action(y["name"].Value, y["arguments"].AsArray.
                        Select<int, JSONNumber>(z => Int32.Parse(z.Value)).ToList(),y["primary"]!=null
                    )).ToList()
                }
                );
            }

            return seq;

        }

        private JSONNode CheckFile(string path)
        {
            // Existence is checked first: a missing file gives InvalidOperationException, and an
            // existing file whose path does not end in ".json" (case-sensitive) gives
            // FormatException.
            if (File.Exists(path))
            {
                if (!path.EndsWith(".json"))
                {
                    throw new FormatException("The selected file is not in json format.");
                }
                return JSON.Parse(File.ReadAllText(path));
            }
            throw new InvalidOperationException("The specified file does not exist.");
        }
    }
}
