/*
 * Request to run a sync, in both directions by default.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Sync
{
    public class SyncRequest : Request
    {
        public SyncDirection Direction { get; private set; }

        public SyncRequest(SyncDirection direction = Sync.SyncDirection.Both)
        {
            Direction = direction;
            // Marks the request to be skipped when more are pending.
            ProcessingOptions = RequestProcessingOptions.SkipIfMorePending;
        }

        public override string DispatchQueueName
        {
            // The getter returns "SYNC" whatever the setter stored, so every sync request reports
            // the same queue name.
            get { return "SYNC"; }
            protected set { base.DispatchQueueName = value; }
        }
    }
}
