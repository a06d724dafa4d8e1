/*
 * Parses a status line whose first word names a Status and whose remainder is the action text, for
 * example "succeeded walk(S)".
 */
using System;

namespace ExperienceManager
{
    /// <summary>Action statuses</summary>
    public enum Status { input, succeeded, started, failed }
    /// <summary>Action status messages</summary>
    internal class StatusMessage : Message
    {
        public Status status { get; private set; }
        public StatusMessage(string msg) : base(msg.Substring(msg.IndexOf(' ') + 1))
        {
            // An unrecognised word leaves the default, input.
            Enum.TryParse<Status>(msg.Substring(0, msg.IndexOf(' ')), out Status status);
            this.status = status;
        }
    }
}
