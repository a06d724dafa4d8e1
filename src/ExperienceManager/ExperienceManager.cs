/*
 * Drives the story at run time: the plot graph offers the actions available now, the database
 * turns them into sequences, and SequenceProcessor instances play them. Run stores the player
 * name, plays the initial actions, then blocks in core.Process reading console lines. When the
 * initial sequence completes, RunProcess starts handling player input. OnCommitted moves the plot
 * graph forward and interrupts NPC sequences that are no longer offered. OnCompleted frees the
 * static committed slot and, once the state is ready, starts NPC sequences by priority. The static
 * instance and committed slot are shared through AskPermission, SetCommitted and GetPermission.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExperienceManager
{
    public class ExperienceManager
    {
        internal readonly PlotGraph.Graph plotGraph;
        internal readonly Medium.Database database;

        /// <summary>
        /// The state moves from none to initialized in Initialize, to started when the initial
        /// sequence completes, and to ready when "input go(Home.Door)" commits; NPC actions start
        /// only in ready.
        /// </summary>
        public enum State { none, initialized, started, ready }
        /// <summary>
        /// Set by the constructor so the static members reach the most recent manager; building
        /// another manager replaces it.
        /// </summary>
        private static ExperienceManager instance;
        private string player;

        private ProcessCore core;
        private State state;

        private SequenceProcessor currentPlayerProcessor;
        /// <summary>
        /// Callbacks held back by AskPermission while an NPC or the player sequence is committed.
        /// </summary>
        private List<System.Action> waitingToRun = new List<System.Action>();

        private List<SequenceProcessor> currentNPCProcessors;

        public ExperienceManager(PlotGraph.Graph plotGraph, Medium.Database database)
        {
            instance = this;
            // The committed slot is static, so clearing it here keeps a new manager created after
            // a reset from inheriting the previous run's holder.
            committed = null;
            state = State.none;

            this.plotGraph = plotGraph;
            this.database = database;

            core = new ProcessCore();
            currentNPCProcessors = new List<SequenceProcessor>();
        }

        public void Run(string player)
        {
            this.player = player;
            Initialize(new InitialState().Get()); //runs the initial actions must return list of actions stated in intial.txt
            core.Process();
        }

        private void Initialize(List<string> list)
        {
            // The database gets the same initial list before the sequence for it is created.
            database.Initialize(list);
            // The completion callback is the only place that sets started and subscribes the input
            // handler, so player input is ignored until the initial sequence finishes.
            new SequenceProcessor(core,list,null, (p) =>
            {
                state = State.started;

                Console.WriteLine("start Game");
                PlotGraph.Logger.WritePlot("start Game");
                RunProcess();
            });
            state = State.initialized;
        }

        /// <summary>
        /// Tests the text after the first '(' against the player name, ignoring case; "go(Player,
        /// Home.Door)" with player "Player" gives "player, home.door", which matches. With no '('
        /// the index is -1 + 1 = 0, so the whole string is tested.
        /// </summary>
        private bool IsPlayerAction(string action) {
            return action.ToLower().Substring(action.IndexOf('(') + 1).StartsWith(player.ToLower());
        }

        private List<string> PlayerActions(List<string> actions) {
            return actions.Where(z => IsPlayerAction(z) ).ToList();
        }

        public List<string> NPCActions(List<string> actions) {
            // A null list gives null, not an empty list.
            if (actions == null) return null;
            return actions.Where(z => !IsPlayerAction(z) ).ToList();
        }

        private void RunProcess()
        {
            InputProcessor sensor = new InputProcessor(core);
            sensor.OnInput += (action) =>
            {
                // Input is taken only when no player sequence is running and no committed NPC
                // sequence names the player; any other input is dropped, not queued.
                if((currentPlayerProcessor == null || currentPlayerProcessor.state!=SequenceProcessor.ProcessorState.Running) && waitingNPC.Where(z=>z.ToString().Contains(player)).Count()==0)
                {
                    List<string> actions = plotGraph.Actions();
                    List<string> playerActions = PlayerActions(actions);
                    // The sequence is looked up among the player's currently available actions;
                    // null means the input fits none, and it is ignored.
                    Medium.Sequence action_set = database.Get(action, playerActions);
                    if (action_set == null)
                        return;

                    // The previous player processor is interrupted before the field points to the
                    // new one.
                    if(currentPlayerProcessor!=null)
                        currentPlayerProcessor.Interrupt();

                    currentPlayerProcessor = new SequenceProcessor(core, action_set, OnCommitted, OnCompleted, true);
                }
            };
        }

        internal static void AskPermission(System.Action run)
        {
            // Defers run while any NPC or the player sequence is committed; otherwise it runs at
            // once on the calling thread.
            if (instance.waitingNPC.Count() > 0 || instance.waitingPlayer)
                instance.waitingToRun.Add(run);
            else
                run.Invoke();
        }

        IEnumerable<SequenceProcessor> waitingNPC
        {
            get
            {
                return currentNPCProcessors.Where(z => z.state == SequenceProcessor.ProcessorState.Committed);
            }
        }

        bool waitingPlayer 
        {
            get { return currentPlayerProcessor.state == SequenceProcessor.ProcessorState.Committed; }
        }
        
        /// <summary>
        /// Holds at most one processor; SetCommitted fills it only when empty and OnCompleted
        /// clears it when the holder completes.
        /// </summary>
        private static SequenceProcessor committed { get; set; }

        private static bool GetPermission(SequenceProcessor sp)
        {
            return committed==null || committed.Equals(sp);
        }

        /// <summary>
        /// Returns false whenever the slot is taken, even when the caller already holds it.
        /// </summary>
        internal static bool SetCommitted(SequenceProcessor sequenceProcessor)
        {
            if (committed == null)
            {
                committed = sequenceProcessor;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A non-player processor is refused whenever another processor holds the slot. A player
        /// processor is refused only when its text also contains the player name.
        /// </summary>
        public static bool GetPermission(bool player, SequenceProcessor sp)
        {
            if (committed!=null && (!player && !GetPermission(sp) || player && sp.ToString().Contains(instance.player) && !GetPermission(sp)))
            {
                return false;
            }
            return true;
        }

        private void OnCommitted(SequenceProcessor sp)
        {
            // Committing this exact sequence is what switches the state to ready.
            if (sp.ToString().Equals("input go(Home.Door)"))
            {
                //start firing off NPC actions;
                state = State.ready;
            }

            // The plot graph moves with the committed sequence's text; whether it moved is not
            // used here.
            UpdateState(sp.ToString(), player);

            List<string> actions = plotGraph.Actions();
            // The result only feeds the log lines below.
            var playerRunActions = database.Update(PlayerActions(actions));
            playerRunActions.ForEach(z => { //run player actions;
                Console.WriteLine("start " + z);
                PlotGraph.Logger.WritePlot("start " + z);
            });

            List<string> npcActions = NPCActions(actions);
            foreach (var NPCAction in npcActions)
            {
                string log = "@next NPC action: " + NPCAction + "' with priority " + plotGraph.GetPriority(NPCAction);
                Console.WriteLine(log); PlotGraph.Logger.WritePlot(log);
            }

            // Running NPC processors whose action is no longer among the available NPC actions are
            // interrupted.
            currentNPCProcessors.Where(z=>z.state == SequenceProcessor.ProcessorState.Running).ToList().
                ForEach(z => {
                    if (!npcActions.Contains(z.ToString()))
                    {
                        string log = "@interrupted action: "+z.ToString(); Console.WriteLine(log); PlotGraph.Logger.WritePlot(log);
                        z.Interrupt(); 
                    }
                });
            // Completed NPC processors are pruned after each commit.
            currentNPCProcessors.RemoveAll(z => z.state == SequenceProcessor.ProcessorState.Completed);
        }

        private void OnCompleted(SequenceProcessor sp)
        {
            if (sp.Equals(committed))
            {
                committed = null;
            }
            currentNPCProcessors.Remove(sp);
            List<string> npcActions = NPCActions(plotGraph.Actions());
            foreach (SequenceProcessor processor in waitingNPC) {
                string log = "@waiting for NPC action to complete: '" + processor; Console.WriteLine(log); PlotGraph.Logger.WritePlot(log);
            }
            // NPC actions start only when no NPC sequence is committed, the state is ready and the
            // committed slot is empty.
            if (waitingNPC.Count() == 0 && state == State.ready && committed == null)
            {
                PerformNPCActions(npcActions);
            }
         
        }

        private void PerformNPCActions(List<string> actions)
        {
            // Highest priority first. An action that already has a processor is skipped, as is any
            // action naming the player while the player sequence is committed.
            foreach(string NPCAction in actions.OrderByDescending(z => plotGraph.GetPriority(z))) {
                
                if (!currentNPCProcessors.Any(z => z.ToString().Equals(NPCAction))) {
                    if (waitingPlayer && NPCAction.Contains(player)) {
                        string log = "@waiting for player action to complete: " + currentPlayerProcessor.ToString() + " for: " + NPCAction; Console.WriteLine(log); PlotGraph.Logger.WritePlot(log);
                        continue;
                    }
                    Console.WriteLine("@###" + NPCAction + plotGraph.GetPriority(NPCAction));
                    Medium.Sequence action_set = database.Get(NPCAction);
                    if (action_set == null)
                        continue;

                    currentNPCProcessors.Add(new SequenceProcessor(core, new Medium.Sequence(action_set), OnCommitted, OnCompleted));
                }
                
            }
        }

        private bool UpdateState(string action, string player)
        {
            // Returns true and logs the transition when Navigate yields a state; a null result
            // logs nothing and returns false.
            int state_prev = plotGraph.Current();

            int? state_now = plotGraph.Navigate(action);
            if (state_now != null)
            {
                string log = "@Plotgraph state: from " + state_prev + " to " + state_now + " after " + action;
                Console.WriteLine(log);
                PlotGraph.Logger.WritePlot(log);
                return true;
            }
            return false;
        }
    }
}
