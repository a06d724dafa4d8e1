/*
 * The base for message handlers. The constructor subscribes Process to the core's event, Completed
 * and Failed unsubscribe it, and Interrupt goes through Failed, so a subclass that overrides
 * Failed decides what interruption does.
 */
namespace ExperienceManager
{
    public abstract class Processor
    {
        ProcessCore core;
        public Processor(ProcessCore core)
        {
            this.core = core;
            core.OnNewMessage += Process;
        }

        protected abstract void Process(Message message);

        protected virtual void Completed(){
            core.OnNewMessage -= Process;
        }

        protected virtual void Failed() {
            core.OnNewMessage -= Process;
        }

        public void Interrupt()
        {
            Failed();
        }
    }
}
