/*
 * Event data for a failed sync; the exception is required, and SyncMessage checks it for an
 * unreachable network.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public class SyncError
    {
        public DateTime EndTime { get; private set; }

        public Exception Exception { get; private set; }

        public SyncError(Exception e, DateTime endTime)
        {
            if (e == null) throw new ArgumentNullException(nameof(e));

            Exception = e;
            EndTime = endTime;
        }
    }
}
