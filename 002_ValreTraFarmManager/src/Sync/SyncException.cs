/*
 * Base sync exception; ChangeHandler throws it for unknown types, and SyncSchemaException derives
 * from it.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public class SyncException : Exception
    {
        public SyncException()
        {
        }

        public SyncException(string message) : base(message)
        {
        }

        public SyncException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
