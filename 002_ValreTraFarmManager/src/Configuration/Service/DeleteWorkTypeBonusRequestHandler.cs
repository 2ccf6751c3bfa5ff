using System;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    /// <summary>
    /// Deletes a bonus and records the delete for synchronisation; only the key is sent.
    /// </summary>
    public class DeleteWorkTypeBonusRequestHandler : DatabaseRequestHandler<DeleteWorkTypeBonusRequest, DeleteWorkTypeBonusResponse>
    {
        private readonly IChangeTracker tracker;

        public DeleteWorkTypeBonusRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
        }

        public override DeleteWorkTypeBonusResponse Handle(DeleteWorkTypeBonusRequest request)
        {
            // A bonus never stored has nothing to delete or sync.
            if (request.WorkTypeBonus.Guid == Guid.Empty)
            {
                return new DeleteWorkTypeBonusResponse();
            }

            // The bonus is turned into its stored row, as for a save, so the row is found by its
            // Guid.
            var bonus = WorkTypeBonusBuilder.Build(request.WorkTypeBonus);
            Database.Delete(bonus);

            var change = new Change
            {
                TableName = "WorkTypeBonus",
                Priority = ChangePriority.Normal,
                ChangeType = ChangeType.Delete
            };
            change.Changes["WTB_GUID"] = bonus.Guid;
            tracker.Track(change);

            return new DeleteWorkTypeBonusResponse();
        }
    }
}
