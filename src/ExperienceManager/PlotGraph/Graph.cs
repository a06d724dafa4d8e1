using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PlotGraph
{
    /// <summary>The temporal plot graph: which plot actions may happen next</summary>
    public class Graph
    {
        readonly List<string> labels;
        readonly List<int[]> orderings;
        readonly Dictionary<int, int> priorities = new Dictionary<int, int>();
        readonly HashSet<int> done = new HashSet<int>();

        /// <param name="plotpath">lines "i,j": action i happens before action j</param>
        /// <param name="mappath">one action label a line, its index being its line number</param>
        /// <param name="pospath">optional, lines "i,p": action i has priority p</param>
        public Graph(string plotpath, string mappath, string pospath, string log, string id)
        {
            // The index is the line number counted from 0. A blank line in the middle becomes an
            // empty label and still takes an index.
            labels = File.ReadAllLines(mappath).Select(z => z.Trim()).ToList();
            // In the plot file both indices must be actions; in the positions file only the first
            // must be, and the second is the priority.
            orderings = ReadPairs(plotpath, true);
            if (File.Exists(pospath))
            {
                // When an action is listed twice, the later line wins.
                ReadPairs(pospath, false).ForEach(z => priorities[z[0]] = z[1]);
            }
            // Logger.path is static, so the last Graph reset decides where every graph logs.
            Reset(log, id);
        }

        public void Reset(string log, string id)
        {
            done.Clear();
            Logger.path = log + "_" + id + ".txt";
        }

        /// <summary>The actions not done yet whose earlier actions are all done</summary>
        public List<string> Actions()
        {
            return Available().Select(z => labels[z]).ToList();
        }

        public int Current()
        {
            // The state is the count of done actions, so the first Navigate returns 1.
            return done.Count;
        }

        /// <returns>the new state, or null when the action is not available</returns>
        public int? Navigate(string action)
        {
            // Only available actions match. A done, blocked or unknown action returns null and
            // leaves the state unchanged.
            foreach (int index in Available())
            {
                if (labels[index] == action)
                {
                    done.Add(index);
                    return Current();
                }
            }
            return null;
        }

        public int GetPriority(string action)
        {
            // An unknown action gives index -1, which has no key, so its priority falls back to 0,
            // like any action without a line.
            priorities.TryGetValue(labels.IndexOf(action), out int priority);
            return priority;
        }

        private IEnumerable<int> Available()
        {
            // An action is available when it is not done and every pair ending at it starts at a
            // done action. With "0,2" and "1,2", c waits for both a and b.
            return Enumerable.Range(0, labels.Count).Where(z => !done.Contains(z) && orderings.All(o => o[1] != z || done.Contains(o[0])));
        }

        private List<int[]> ReadPairs(string path, bool actions)
        {
            var pairs = new List<int[]>();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                // Blank lines are skipped but still counted, so i + 1 is the 1-based line number
                // of the file.
                if (lines[i].Trim() == string.Empty) continue;
                string[] cells = lines[i].Split(',');
                // int.TryParse accepts surrounding spaces, so "0, 2" is read as 0 and 2.
                if (cells.Length != 2 || !int.TryParse(cells[0], out int first) || !int.TryParse(cells[1], out int second)
                    || !IsAction(first) || actions && !IsAction(second))
                {
                    throw new ExperienceManager.PlotgraphException(string.Format("{0}, line {1}: '{2}'", path, i + 1, lines[i]));
                }
                pairs.Add(new[] { first, second });
            }
            return pairs;
        }

        private bool IsAction(int index)
        {
            return index >= 0 && index < labels.Count;
        }
    }
}
