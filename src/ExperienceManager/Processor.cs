namespace ExperienceManager
{
    public abstract class Processor
    {
        ProcessCore core;
        public Processor(ProcessCore core)
        {
            this.core = core;
            core.OnNewMessage += new ProcessCore.OnReceive(Process);
        }

        protected abstract void Process(Message message);

        protected virtual void Completed(){
            core.OnNewMessage -= new ProcessCore.OnReceive(Process);
        }

        protected virtual void Failed() {
            core.OnNewMessage -= new ProcessCore.OnReceive(Process);
        }

        public void Interrupt()
        {
            Failed();
        }
    }
}
