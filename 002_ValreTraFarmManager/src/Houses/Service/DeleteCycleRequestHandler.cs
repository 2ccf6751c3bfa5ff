/*
 * Soft-deletes a house cycle by setting its IsDeleted flag to "Y" instead of removing the row.
 * Handle updates the local row when it exists and always tracks a matching update change for sync.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;

namespace ValreTra.FarmManager.Houses.Service
{
	public class DeleteCycleRequestHandler : DatabaseRequestHandler<DeleteCycleRequest, DeleteCycleResponse>
	{
        private readonly IChangeTracker tracker;

        public DeleteCycleRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            this.tracker = tracker;
            ReadOnly = false;
        }

		public override DeleteCycleResponse Handle(DeleteCycleRequest request)
		{
			var cycle = Database.Get<HouseCycleData>(request.Cycle);
			// If no local cycle matches the Guid, the local update is skipped, but the change
			// below is still tracked.
			if (cycle != null)
			{
				cycle.IsDeleted = "Y";
				Database.Update(cycle);
			}

            var change = new Change();
            change.TableName = "HouseCycle";
            change.ChangeType = ChangeType.Update;
            change.Priority = ChangePriority.Low;
            change.Changes.Add("HCY_GUID", request.Cycle);
			change.Changes.Add("HCY_IS_DELETED", "Y");
			tracker.Track(change);
			

			return new DeleteCycleResponse();
		}
	}
}
