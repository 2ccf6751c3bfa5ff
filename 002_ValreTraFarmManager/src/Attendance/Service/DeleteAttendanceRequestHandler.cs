/*
 * Handles DeleteAttendanceRequest in a fixed order. It first deletes the record from the database,
 * then tracks a Normal-priority Delete change for the Attendance table. That change carries only
 * the record's Guid under ATN_GUID.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class DeleteAttendanceRequestHandler : DatabaseRequestHandler<DeleteAttendanceRequest, DeleteAttendanceResponse>
    {
        readonly IChangeTracker tracker;

        public DeleteAttendanceRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            this.tracker = tracker;
            // Cleared because Handle writes to the database.
            ReadOnly = false;
        }

        public override DeleteAttendanceResponse Handle(DeleteAttendanceRequest request)
        {
            Database.Delete(request.Attendance);

            Change change = new Change();
            change.TableName = "Attendance";
            change.Priority = ChangePriority.Normal;
            change.ChangeType = ChangeType.Delete;
            change.Changes["ATN_GUID"] = request.Attendance.Guid;

            tracker.Track(change);

            return new DeleteAttendanceResponse();
        }
    }
}
