/*
 * Thrown by Router.Quarantine after repeated failures; it derives from Exception rather than
 * SyncException, so a catch for SyncException does not catch it.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public class SyncQuarantineException : Exception
    {
        public SyncQuarantineException()
        {
        }

        public SyncQuarantineException(string message) : base(message)
        {
        }

        public SyncQuarantineException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
