/*
 * Handles a break delete in two steps. The row is removed from the database, then a
 * Normal-priority Delete change for the WorkTypeBreak table, carrying only BRK_GUID, goes to the
 * change tracker. An empty Guid returns an empty response before either step.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    /// <summary>
    /// Deletes a break and records the delete for synchronisation; only the key is sent.
    /// </summary>
    public class DeleteWorkTypeBreakRequestHandler : DatabaseRequestHandler<DeleteWorkTypeBreakRequest, DeleteWorkTypeBreakResponse>
    {
        private readonly IChangeTracker tracker;

        public DeleteWorkTypeBreakRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            // Cleared because Handle writes to the database.
            ReadOnly = false;
            this.tracker = tracker;
        }

        public override DeleteWorkTypeBreakResponse Handle(DeleteWorkTypeBreakRequest request)
        {
            var workTypeBreakData = request.WorkTypeBreak;

            // A break never stored has nothing to delete or sync.
            if (workTypeBreakData.Guid == Guid.Empty)
            {
                return new DeleteWorkTypeBreakResponse();
            }

            Database.Delete(workTypeBreakData);

            var change = new Change
            {
                TableName = "WorkTypeBreak",
                Priority = ChangePriority.Normal,
                ChangeType = ChangeType.Delete
            };
            // The key comes from the same object that was deleted, so the tracked change names the
            // removed row.
            change.Changes["BRK_GUID"] = workTypeBreakData.Guid;
            tracker.Track(change);

            return new DeleteWorkTypeBreakResponse();
        }
    }
}
