/*
 * Inserts or updates an attendance record and tracks a Normal-priority change carrying all of its
 * columns. An empty Guid marks a new record.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveAttendanceRequestHandler : DatabaseRequestHandler<SaveAttendanceRequest, SaveAttendanceResponse>
    {
        readonly IUserService userService;
        readonly IChangeTracker tracker;

        public SaveAttendanceRequestHandler(IDatabase database, IUserService userService, IChangeTracker tracker) : base(database)
        {
            ReadOnly = false;
            this.userService = userService;
            this.tracker = tracker;
        }

        public override SaveAttendanceResponse Handle(SaveAttendanceRequest request)
        {
            Attendance.Data.Attendance attendance = request.Attendance;

            Change change = new Change();
            change.Priority = ChangePriority.Normal;
            change.TableName = "Attendance";

            // New records get a fresh Guid and the current user's farm. Their key columns are also
            // copied from the AttendanceType and Picker objects, so both objects must be set.
            if (attendance.Guid == System.Guid.Empty)
            {
                attendance.Guid = System.Guid.NewGuid();
                attendance.FarmGuid = userService.User.FarmGuid;
                attendance.AttendanceTypeGuid = attendance.AttendanceType.Guid;
                attendance.EmployeeGuid = attendance.Picker.Guid;

                Database.Insert(attendance);

                change.ChangeType = ChangeType.Insert;
            }
            else
            {
                // Updates do not copy AttendanceType.Guid or Picker.Guid again. Changing those
                // objects on an existing record leaves the stored keys as they were.
                Database.Update(attendance);
                change.ChangeType = ChangeType.Update;
            }
            
            // The same full column set is sent for both insert and update. Only ChangeType tells
            // them apart.
            change.Changes["ATN_GUID"] = attendance.Guid;
            change.Changes["ATN_FRM_GUID"] = attendance.FarmGuid;
            change.Changes["ATN_PKR_GUID"] = attendance.EmployeeGuid;
            change.Changes["ATN_ATT_GUID"] = attendance.AttendanceTypeGuid;
            // Only the date part is sent.
            change.Changes["ATN_DATE"] = attendance.Date.Date;
            change.Changes["ATN_COMMENTS"] = attendance.Comments;
            tracker.Track(change);

            return new SaveAttendanceResponse();
        }
    }
}
