/*
 * Runs a chain of actions, either from a fixed string list or by pulling batches from a Sequence,
 * and advances on status messages that name the current action. Run starts actions, and goes
 * straight on to the next one when an action need not wait. Process moves on after a success,
 * commits once the sequence's primary count is reached, and unwinds on failure. State moves from
 * None to Running, Committed and Completed, and the two callbacks fire on the commit and
 * completion transitions.
 */
using Medium;
using System;
using System.Collections.Generic;

namespace ExperienceManager
{
    public class SequenceProcessor : Processor
    {
        /// <summary>
        /// Count of actions reported as succeeded; it is compared against the sequence's primary
        /// count to decide commitment.
        /// </summary>
        int current;
        Sequence sequence;
        UnityAction current_action;
        Queue<UnityAction> actions;
        /// <summary>
        /// Every action Run has started, in start order, including ones still in progress; Failed
        /// walks it backwards.
        /// </summary>
        List<UnityAction> completedActions;
        /// <summary>
        /// Passed to ExperienceManager.GetPermission when the primary count is reached.
        /// </summary>
        bool player;
        internal Action<SequenceProcessor> OnCommitted { get; set; }
        internal Action<SequenceProcessor> OnCompleted { get; set; }
        public enum ProcessorState { None, Running, Committed, Completed }
        public ProcessorState state { get; private set; }
        private SequenceProcessor(ProcessCore core,
            Action<SequenceProcessor> committed, Action<SequenceProcessor> completed) : base(core)
        {
            state = ProcessorState.None;
            this.OnCompleted = completed;
            this.OnCommitted = committed;
            this.completedActions = new List<UnityAction>();
        }
        /// <summary>
        /// Runs a list of actions given as strings
        /// </summary>
        public SequenceProcessor(ProcessCore core, List<string> list, Action<SequenceProcessor> committed, Action<SequenceProcessor> completed) : this(core, committed, completed)
        {
            // A null list completes at once without running anything. List actions never reach the
            // primary checks, since sequence stays null and comparing an int with null is false.
            if (list != null)
            {
                actions = new Queue<UnityAction>();
                completedActions = new List<UnityAction>();
                list.ForEach(z =>
                {
                    // Strings marked with an asterisk get dontwait false and wait for their own
                    // status. Unmarked ones get null, so Run starts the next action right after
                    // them; for example "walk(S)*" becomes the action walk(S), which waits.
                    var act = new UnityAction(z.Replace("*", "").Trim(), false)
                    {
                        dontwait = z.Contains("*") ? false : (bool?)null
                    };
                    actions.Enqueue(act);
                });
                this.Run();
            }
            else
            {
                Completed();
            }
        }
        protected override void Completed()
        {
            this.state = ProcessorState.Completed;
            this.OnCompleted?.Invoke(this);
            base.Completed();
        }
        public SequenceProcessor(ProcessCore core,
            Sequence sequence, Action<SequenceProcessor> committed, Action<SequenceProcessor> completed, bool player = false) :
            this(core, committed, completed)
        {
            this.player = player;
            if (sequence != null)
            {
                current = 0;
                actions = new Queue<UnityAction>();
                this.sequence = sequence;
                this.Run();
            }
            else
            {
                Completed(); // No point in running this. 
            }
        }
        protected override void Process(Message message)
        {
            if (message is StatusMessage)
            {
                // Only the status of the action last started is handled, compared with single
                // quotes removed, so 'John' and John match.
                if (message.action.Replace("'", string.Empty).Equals(current_action.action.Replace("'", string.Empty)))
                {
                    switch (((StatusMessage)message).status)
                    {
                        case Status.succeeded:
                            // Example: with primary 2, the second success tries SetCommitted, then
                            // continues only if GetPermission allows; otherwise the processor
                            // completes early.
                            current++;
                            if (current == sequence?.primary && ExperienceManager.SetCommitted(this))
                            {
                                System.Console.WriteLine("got committed " + ToString());
                            }
                            if (current != sequence?.primary || ExperienceManager.GetPermission(player, this))
                            {
                                Run();
                            }
                            else
                            {
                                Completed();
                            }
                            break;
                        case Status.started:
                            // Starting the action that follows the primary number of successes
                            // marks this processor committed.
                            if (current == sequence?.primary)
                            {
                                Committed();
                            }
                            // An action with dontwait true lets the next one start as soon as it
                            // begins, rather than on its success.
                            if (current_action.dontwait == true)
                            {
                                Run();
                            }
                            break;
                        case Status.failed:
                            // A failure after commitment raises an exception; before that, Failed
                            // unwinds what has started.
                            if (state == ProcessorState.Committed)
                            {
                                throw new Exception("Oops! Action failed after being committed: '" + ToString() + "'");
                            }
                            Failed();
                            break;
                    }
                }
            }
        }
        private void Run()
        {
            ///
            /// Look up the next step using the sequencing information
            /// if there are no more actions to run
            /// 
            if (actions.Count == 0)
            {
                // The queue is refilled from the sequence only when it is drained; a list-based
                // processor has no sequence, so nothing is added.
                sequence?.Next()?.ForEach(z => actions.Enqueue(z));
            }
            if (actions.Count > 0)
            {
                ///
                /// Run the action and remove it from the list
                ///
                this.current_action = actions.Dequeue();
                // Recorded when started, not when succeeded, so Failed also stops actions still
                // running.
                completedActions.Add(current_action);
                if (state == ProcessorState.None)
                {
                    state = ProcessorState.Running;
                }
                string message = String.Format("start {0}", current_action.action);
                Console.WriteLine(message);
                PlotGraph.Logger.WritePlot(message);

                // A null dontwait goes straight into the next action, so a run of such actions
                // starts in one call. If that uses up every action, the processor commits and
                // completes at once.
                if (current_action.dontwait == null)
                {
                    Run();
                }
            }
            else
            {
                // Nothing is left to run: commit first so OnCommitted fires before OnCompleted,
                // even if the primary count was never reached.
                Committed();
                Completed();
            }
        }
        private void Committed()
        {
            // The guard keeps OnCommitted from firing twice when both a started status and
            // exhaustion reach here.
            if (state != ProcessorState.Committed)
            {
                this.state = ProcessorState.Committed;
                this.OnCommitted?.Invoke(this);
            }
        }
        protected override void Failed()
        {
            // Only a Running processor unwinds; None, Committed or Completed ones ignore the call,
            // and OnCompleted is not invoked here.
            if (state == ProcessorState.Running)
            {
                this.state = ProcessorState.Completed;
                if (completedActions.Count > 0)
                {
                    // Goes newest first, logging a stop for each started action and calling
                    // base.Failed once per entry; with no entries base.Failed is not called.
                    for (int i = completedActions.Count - 1; i >= 0; i--)
                    {
                        Console.WriteLine("@stopped " + completedActions[i].action);
                        Console.WriteLine("stop {0}", completedActions[i].action);
                        base.Failed();
                    }
                }
            }
        }
        public override string ToString()
        {
            return sequence.ToString();
        }
    }
}
