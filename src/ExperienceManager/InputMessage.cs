/*
 * Marks a console line whose first word is "input".
 */
namespace ExperienceManager
{
    internal class InputMessage : Message
    {
        public InputMessage(string msg) : base(msg) { }
    }
}
