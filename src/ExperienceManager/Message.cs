/*
 * The base message type; it holds the raw console line in action.
 */
namespace ExperienceManager
{
    public abstract class Message
    {
        public string action { get; protected set; }

        public Message(string msg)
        {
            action = msg;
        }
    }
}
