/*
 * Starts the built ExperienceManager.exe under mono on the example files and plays the part of the
 * engine: a background thread reads each output line, answers start lines with started and then
 * succeeded or failed, and records every line so that tests can wait for one. Tests send player
 * inputs, wait for expected lines by index and compare indices to check their order. Each Engine
 * runs in its own temporary working folder, which is where the program's log is expected, and
 * Dispose kills the process and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace ExperienceManager.Tests
{
    /// <summary>The built program on the example, each test answering as the engine does</summary>
    public class PlayTests
    {
        [Fact]
        public void PlaysTheExample()
        {
            using (var engine = new Engine())
            {
                int game = engine.WaitFor("start Game");
                // The first line of a run is the place creation, and the line just before start
                // Game enables the first choice.
                Assert.Equal("start CreatePlace(Home, Cottage)", engine.Lines[0]);
                Assert.Equal("start EnableIcon(go(Home.Door))", engine.Lines[game - 1]);

                engine.Send("input go(Home.Door)");
                // Both waits search from the start, so this checks that Bob walks to the chair
                // before Alice turns to the player.
                Assert.True(engine.WaitFor("start WalkTo(Bob,'Home.Chair')") < engine.WaitFor("start Face(Alice,Player)"));
                engine.WaitFor("start Wave(Alice)");

                engine.Send("input take(Sword)");
                // Passing take as the start index makes the icon waits find only lines written
                // after the plot state moved from 2 to 3.
                int take = engine.WaitFor("@Plotgraph state: from 2 to 3 after take(Player, Sword)");
                engine.WaitFor("start EnableIcon(draw(Sword))", take);
                int disable = engine.WaitFor("start DisableIcon(take(Sword))", take);

                // An input without brackets chooses nothing; the assertion below checks that no
                // line came between the withdrawn icon and the Draw.
                engine.Send("input Key Inventory");
                engine.Send("input draw(Sword)");
                Assert.Equal(disable + 1, engine.WaitFor("start Draw(Player,Sword)"));

                // The program logs to log_0.txt in its working folder.
                string[] log = File.ReadAllLines(Path.Combine(engine.folder, "log_0.txt"));
                Assert.Contains("start Game", log);
                Assert.Contains("start Pickup(Player,Sword)", log);
            }
        }

        [Fact]
        public void AFailureBeforeTheCommitStopsTheSequence()
        {
            // Every WalkTo is answered with failed, so taking the sword fails at its first engine
            // action.
            using (var engine = new Engine(failing: "WalkTo"))
            {
                engine.WaitFor("start Game");
                engine.Send("input take(Sword)");
                int stop = engine.WaitFor("stop WalkTo(Player,Sword)");
                // The program reports the stop on the line just before the stop command.
                Assert.Equal("@stopped WalkTo(Player,Sword)", engine.Lines[stop - 1]);
            }
        }

        [Fact]
        public void AFailureAfterTheCommitBreaksTheGameUntilReset()
        {
            // Pickup follows the WalkTo of take and fails, which here leads to narration, then
            // Quit after Cancel, until the Reset input.
            using (var engine = new Engine(failing: "Pickup"))
            {
                engine.WaitFor("start Game");
                engine.Send("input take(Sword)");
                engine.WaitFor("start ShowNarration()");
                engine.Send("input Key Cancel");
                engine.WaitFor("start Quit()");
                engine.Send("input Reset");
                int reset = engine.WaitFor("@resetting");
                int game = engine.WaitFor("start Game", reset);
                // The line right after @resetting is the place creation again, as in a fresh run.
                Assert.Equal("start CreatePlace(Home, Cottage)", engine.Lines[reset + 1]);

                engine.Send("input go(Home.Door)");
                // Searching after the new start Game proves the game plays again after the reset.
                engine.WaitFor("start WalkTo(Bob,'Home.Chair')", game);
            }
        }

        [Fact]
        public void ThePlayerCommitsNoActionWhileAnNPCSequenceIsCommitted()
        {
            // Sit gets only started, so Bob's sequence stays running until the test sends its
            // success by hand.
            using (var engine = new Engine(holding: "Sit"))
            {
                engine.WaitFor("start Game");
                engine.Send("input go(Home.Door)");
                engine.WaitFor("start Sit(Bob,'Home.Chair')");
                engine.Send("input take(Sword)");
                int walk = engine.WaitFor("start WalkTo(Player,Sword)");
                engine.Send("succeeded Sit(Bob,'Home.Chair')");
                int face = engine.WaitFor("start Face(Alice,Player)", walk);
                // Pickup must not start before Alice's Face, which follows Bob's Sit once it has
                // succeeded.
                Assert.DoesNotContain("start Pickup(Player,Sword)", engine.Lines.Take(face));
            }
        }

        [Fact]
        public void AnNPCActionThatNoOperatorBindsIsSkipped()
        {
            // A replacement label list in which dance(Bob), which no operator binds, takes the
            // place of an action of the example.
            string actions = Path.GetTempFileName();
            File.WriteAllText(actions, "take(Player, Sword)\ndance(Bob)\nwave(Alice, Player)\ndraw(Player, Sword)\nkneel(Bob, Player)\n");
            using (var engine = new Engine(actions: actions))
            {
                engine.WaitFor("start Game");
                engine.Send("input go(Home.Door)");
                engine.WaitFor("start Wave(Alice)");
            }
        }

        [Fact]
        public void ReportsAMissingOrMalformedPlotFile()
        {
            // A relative path resolves against the temporary working folder, where no such file
            // exists.
            using (var engine = new Engine("missing.csv"))
            {
                engine.WaitFor("Plotgraph file does not exist at missing.csv");
            }
            string plot = Path.GetTempFileName();
            File.WriteAllText(plot, "0,3\n3;4\n");
            using (var engine = new Engine(plot))
            {
                engine.WaitFor("Plotgraph definition problem: " + plot + ", line 2: '3;4'");
            }
        }

        /// <summary>Runs the program and answers each "start X" with "started X", then "succeeded X", or "failed X" for the failing action names;
        /// the held action name gets only "started X"</summary>
        sealed class Engine : IDisposable
        {
            /// <summary>
            /// Used as the program's working folder, so its log files land here and go with the
            /// folder on Dispose.
            /// </summary>
            internal readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            readonly Process process;
            readonly StreamWriter input;
            readonly string holding;
            readonly string[] failing;
            readonly List<string> lines = new List<string>();

            internal Engine(string plot = null, string actions = null, string holding = null, params string[] failing)
            {
                this.holding = holding;
                this.failing = failing;
                // The exe and the example folder named random are expected in the test output
                // folder.
                string bin = AppDomain.CurrentDomain.BaseDirectory, example = Path.Combine(bin, "random");
                // Each argument is quoted so that paths with spaces stay single arguments.
                process = Process.Start(new ProcessStartInfo("mono", string.Join(" ", new[] {
                    Path.Combine(bin, "ExperienceManager.exe"), plot ?? Path.Combine(example, "random_temporal.csv"),
                    actions ?? Path.Combine(example, "random_actions.txt"), Path.Combine(example, "random_positions.csv") }.Select(z => "\"" + z + "\"")))
                {
                    WorkingDirectory = folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
                });
                // Writing through the base stream with a UTF-8 encoding without BOM keeps a
                // byte-order mark from landing in front of the first input line.
                input = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false)) { AutoFlush = true };
                // A background thread does not keep the test process alive after the tests end.
                new Thread(Answer) { IsBackground = true }.Start();
            }

            /// <summary>
            /// A copy taken under the lock, so callers can index it while the reader thread adds
            /// lines.
            /// </summary>
            internal List<string> Lines { get { lock (lines) return lines.ToList(); } }

            internal void Send(string line)
            {
                // Both the test thread and the reader thread write input, so writes are locked to
                // keep lines whole.
                lock (input) input.WriteLine(line);
            }

            /// <returns>the index of the first such line after the given one</returns>
            internal int WaitFor(string line, int after = -1)
            {
                // A line that does not appear within 30 seconds fails the test.
                DateTime deadline = DateTime.Now.AddSeconds(30);
                lock (lines)
                {
                    int index;
                    // Searching from after + 1 finds the first match past the given index; the
                    // default of -1 searches from the start.
                    while ((index = lines.IndexOf(line, after + 1)) < 0)
                    {
                        // The failure message lists every line seen so far.
                        Assert.True(DateTime.Now < deadline, "no '" + line + "' in:\n" + string.Join("\n", lines));
                        // Releases the lock for up to 100 ms, or until the reader thread pulses
                        // after adding a line.
                        Monitor.Wait(lines, 100);
                    }
                    return index;
                }
            }

            void Answer()
            {
                try
                {
                    string line;
                    // ReadLine gives null once the program closes its output, which ends the
                    // thread.
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        if (line.StartsWith("start "))
                        {
                            // For start WalkTo(Player,Sword), action is WalkTo(Player,Sword) and
                            // name is WalkTo.
                            string action = line.Substring("start ".Length), name = action.Split('(')[0];
                            Send("started " + action);
                            // The held action gets no result at all, so its sequence waits until a
                            // test sends one.
                            if (name != holding) Send((failing.Contains(name) ? "failed " : "succeeded ") + action);
                        }
                        // The line is recorded only after its answer is sent, so a test that sees
                        // a start line knows the engine has already replied.
                        lock (lines)
                        {
                            lines.Add(line);
                            Monitor.PulseAll(lines);
                        }
                    }
                }
                catch (IOException) { } // the program has ended
            }

            public void Dispose()
            {
                // Kills the program if it is still running, before its working folder is deleted.
                if (!process.HasExited) process.Kill();
                Directory.Delete(folder, true);
            }
        }
    }
}
