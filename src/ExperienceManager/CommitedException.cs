/*
 * Exceptions for a sequence that fails after it has been committed, or that is interrupted once
 * committed.
 */
using System;

namespace ExperienceManager
{
    public class CommitedException : Exception
    {
        public CommitedException(string action) : base(string.Format("Action '{0}' failed after the sequence was committed",action)) { }
        public CommitedException() : base("Cannot interrupt sequence after it is committed"){}
    }
}
