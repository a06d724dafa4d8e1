/*
 * Reads console lines until input ends and publishes each to OnNewMessage subscribers. Lines whose
 * first word is "input" become InputMessage; other lines become StatusMessage.
 */
using System;

namespace ExperienceManager
{
    public class ProcessCore
    {
        public delegate void OnReceive(Message message);
        public event OnReceive OnNewMessage;

        public void Process()
        {
            string content;
            while ((content = Console.ReadLine()) != null)
            {
                // Processing goes on after the reset, so unless the calling thread is ended this
                // line is also published as an InputMessage.
                if (content.Equals("input Reset")) Program.Reset();
                if (content.ToLower().Equals("started walking") || 
                    content.ToLower().Equals("stopped walking") || content.IndexOf(' ') == -1) continue;
                // "input go(Home.Door)" gives the type "input"; the message still carries the
                // whole line.
                string type = content.Substring(0, content.IndexOf(' '));
                Message mes;
                if (type == "input") mes = new InputMessage(content);
                else mes = new StatusMessage(content);

                OnNewMessage?.Invoke(mes);
            }
        }
    }
}
