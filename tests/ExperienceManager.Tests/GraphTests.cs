/*
 * Builds graphs from temporary files with three fixed labels, a(X), b(X) and c(X) at indices 0 to
 * 2, and checks availability, state counts, priorities, resetting with its log and the errors for
 * bad lines. All tests share one static folder and Make rewrites all three files on each call. The
 * positions file is always written, even when empty, so the graph always finds it and an empty one
 * just gives no priorities.
 */
using System.Collections.Generic;
using System.IO;
using PlotGraph;
using Xunit;

namespace ExperienceManager.Tests
{
    public class GraphTests
    {
        static readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        static Graph Make(string plot, string positions = "")
        {
            File.WriteAllText(Path.Combine(folder, "actions.txt"), "a(X)\nb(X)\nc(X)\n");
            File.WriteAllText(Path.Combine(folder, "plot.csv"), plot);
            File.WriteAllText(Path.Combine(folder, "positions.csv"), positions);
            return new Graph(Path.Combine(folder, "plot.csv"), Path.Combine(folder, "actions.txt"), Path.Combine(folder, "positions.csv"), Path.Combine(folder, "log"), "1");
        }

        [Fact]
        public void AnActionIsAvailableOnlyOnceAllItsEarlierActionsAreDone()
        {
            // c(X) must wait for both a(X) and b(X), so only those two start out available.
            Graph graph = Make("0,2\n1,2\n");
            Assert.Equal(new List<string> { "a(X)", "b(X)" }, graph.Actions());

            Assert.Null(graph.Navigate("c(X)"));
            // A label the graph does not have is never available, so it also gives null and leaves
            // the state unchanged.
            Assert.Null(graph.Navigate("input go(Home.Door)"));
            Assert.Equal(0, graph.Current());

            // Navigate returns the count of done actions, here 1.
            Assert.Equal(1, graph.Navigate("a(X)"));
            // A done action is no longer available, so doing it twice gives null.
            Assert.Null(graph.Navigate("a(X)"));
            Assert.Equal(new List<string> { "b(X)" }, graph.Actions());
            Assert.Equal(2, graph.Navigate("b(X)"));
            Assert.Equal(new List<string> { "c(X)" }, graph.Actions());
        }

        [Fact]
        public void PrioritiesDefaultToZero()
        {
            // An empty plot file gives no orderings; only b(X), index 1, gets priority 5, and
            // a(X), with no entry, falls back to the dictionary default of 0.
            Graph graph = Make("", "1,5\n");
            Assert.Equal(5, graph.GetPriority("b(X)"));
            Assert.Equal(0, graph.GetPriority("a(X)"));
        }

        [Fact]
        public void ResetStartsOverAndLogsToTheNewLog()
        {
            Graph graph = Make("0,1\n");
            graph.Navigate("a(X)");
            // Reset empties the done set and points Logger at log_2.txt in place of the earlier
            // log_1.txt.
            graph.Reset(Path.Combine(folder, "log"), "2");
            Logger.WritePlot("start Game");

            Assert.Equal(0, graph.Current());
            Assert.Equal(new List<string> { "a(X)", "c(X)" }, graph.Actions());
            // The new log holds only the line written after the reset.
            Assert.Equal(new[] { "start Game" }, File.ReadAllLines(Path.Combine(folder, "log_2.txt")));
        }

        [Theory]
        [InlineData("0,1\n1;2\n", "", "plot.csv, line 2: '1;2'")]
        [InlineData("0,3\n", "", "plot.csv, line 1: '0,3'")]
        [InlineData("", "1,high\n", "positions.csv, line 1: '1,high'")]
        public void AMalformedLineIsAPlotgraphDefinitionProblem(string plot, string positions, string where)
        {
            var e = Assert.Throws<PlotgraphException>(() => Make(plot, positions));
            Assert.EndsWith(where, e.Message);
        }
    }
}
