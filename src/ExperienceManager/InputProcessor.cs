/*
 * Passes the full text of each input message to OnInput subscribers and ignores status messages.
 */
namespace ExperienceManager
{
    internal class InputProcessor : Processor
    {
        public InputProcessor(ProcessCore core) : base(core){}

        public delegate void Received(string action);
        public event Received OnInput;

        protected override void Process(Message message)
        {
            if (message is InputMessage)
            {
                OnInput?.Invoke(message.action);
            }
        }

        /// <summary>
        /// Overridden with no body so that it never unsubscribes from the core.
        /// </summary>
        protected override void Completed()
        {
        }       
    }
}
