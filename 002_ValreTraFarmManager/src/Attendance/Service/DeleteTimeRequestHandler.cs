/*
 * Removes a time row from the local database and tracks a low-priority Delete change for it.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class DeleteTimeRequestHandler : DatabaseRequestHandler<DeleteTimeRequest, DeleteTimeResponse>
    {
        readonly IChangeTracker tracker;

        public DeleteTimeRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            this.tracker = tracker;
            // Set explicitly because the handler writes to the database.
            ReadOnly = false;
        }

        public override DeleteTimeResponse Handle(DeleteTimeRequest request)
        {
            // delete from database
            Database.Delete(request.Time);

            Change change = new Change();
            change.TableName = "Time";
            change.Priority = ChangePriority.Low;
            change.ChangeType = ChangeType.Delete;
            // A delete change carries only the row's key. No other columns are needed to identify
            // it.
            change.Changes["TMS_GUID"] = request.Time.Guid;

            tracker.Track(change);
            
            return new DeleteTimeResponse();
        }
    }
}
