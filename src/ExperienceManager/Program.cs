/*
 * The entry point. It takes up to five optional arguments, checks that the plot graph and action
 * label files exist, and starts the manager on a worker thread. RunAsync builds a database,
 * creates the graph once or resets it later, and runs the manager for "Player". Errors are
 * appended to errorlog.txt, and a narration asks the user to restart. Reset starts a new worker
 * thread, aborts the old one, and exits the process after max_runs resets.
 */
using System;
using PlotGraph;

namespace ExperienceManager
{
    class Program
    {
        /// <summary>
        /// Counts resets for the whole process; Reset exits once it reaches max_runs.
        /// </summary>
        private static int runs = 0;
        private const int max_runs = 10;
        private static string plotpath = "G:\\CamelotPlotgraphs\\random\\random_temporal.csv";
        private static string mappath = "G:\\CamelotPlotgraphs\\random\\random_actions.txt";
        private static string pospath = "G:\\CamelotPlotgraphs\\random\\random_positions.csv";
        private static string log = "log";
        private static string id = "0";

        private static Graph graph;
        private static System.Threading.Thread thread;

        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionTrapper;

            // The arguments are positional: plot graph, action labels, positions, log name, id.
            if (args.Length > 0) plotpath = args[0];
            if (args.Length > 1) mappath = args[1];
            if (args.Length > 2) pospath = args[2];
            if (args.Length > 3) log = args[3];
            if (args.Length > 4) id = args[4];

            // Only these two files are checked here; the positions file is not.
            if (!System.IO.File.Exists(plotpath)) { Console.WriteLine("Plotgraph file does not exist at " + plotpath); }
            else if (!System.IO.File.Exists(mappath)) { Console.WriteLine("The action labels file does not exist at " + mappath); }
            else
            {
                thread = new System.Threading.Thread(RunAsync);
                thread.Start();
            }
            // Main blocks on one console line before returning.
            Console.ReadLine();
        }

        internal static void Reset() {
            // Reset is normally called on the worker thread itself, from ProcessCore or from
            // RunAsync, so aborting the old thread ends the caller. The new worker is already
            // started by then.
            var oldThread = thread;

            // The counter rises before the check, so the tenth reset gives runs = 10, which meets
            // max_runs, and the process exits with code 1.
            if (++runs >= max_runs) { System.Environment.Exit(1); return; };
            Console.WriteLine("@resetting");
            thread = new System.Threading.Thread(RunAsync);
            thread.Start();
            
            oldThread.Abort();
        }

        private static void RunAsync()
        {
            Medium.Database database = new Medium.Database();

            // The graph is static and built only once; later runs call Reset with the log and id
            // instead of reading the files again.
            if (graph == null)
            {
                graph = new Graph(plotpath, mappath, pospath, log, id);
            }
            else {
                graph.Reset(log, id);
            }

            ExperienceManager manager = new ExperienceManager(graph, database);
            try
            {
                manager.Run("Player");
            }
            catch (System.Threading.ThreadAbortException) {
               
                return;
            } catch (Exception e) {
                string text = string.Format("@Exception occured in the experience manager:{0}. #StackTrace:#{1}. InnerException: {2}", e.Message, e.StackTrace, e.InnerException?.ToString());
                System.IO.File.AppendAllText("errorlog.txt", text);
                Console.WriteLine("start SetNarration('Congratulations! You broke the game! Click X to restart!')");
                Console.WriteLine("start ShowNarration()");
                while (Console.ReadLine() != "input Key Cancel") ;
                Console.WriteLine("start Quit()");
                while (Console.ReadLine() != "input Reset");
                runs--;
                Reset();
            }
        }

        private static void UnhandledExceptionTrapper(object sender, UnhandledExceptionEventArgs e)
        {
            // A plot graph exception prints only its message. Any other exception is logged and
            // shown with the same narration as in RunAsync. Both paths then wait for a line and
            // exit with code 1 instead of restarting.
            if(e.ExceptionObject is PlotgraphException)
            {
                Console.WriteLine((e.ExceptionObject as Exception).Message);
            }
            else
            {
                Exception ex = (Exception)e.ExceptionObject;
                string text = string.Format("@Exception occured in the experience manager:{0}. #StackTrace:#{1}. InnerException: {2}", ex.Message, ex.StackTrace, ex.InnerException?.ToString());
                System.IO.File.AppendAllText("errorlog.txt", text);
                Console.WriteLine("start SetNarration('Congratulations! You broke the game! Click X to restart!')");
                Console.WriteLine("start ShowNarration()");
                while (Console.ReadLine() != "input Key Cancel") ;
                Console.WriteLine("start Quit()");
                Console.WriteLine("Press Enter to continue");
            }
            Console.ReadLine();
            System.Environment.Exit(1);
        }
    }
}
