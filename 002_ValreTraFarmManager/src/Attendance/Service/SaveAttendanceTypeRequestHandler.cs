/*
 * Saves an attendance type and records the change for sync. A blank description is replaced by the
 * code. A type with an empty GUID is inserted with a new GUID, the current user's farm and
 * IsActive set; any other type is updated as given. Each save then tracks a normal-priority Change
 * holding every mapped column.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using System;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveAttendanceTypeRequestHandler : DatabaseRequestHandler<SaveAttendanceTypeRequest, SaveAttendanceTypeResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IUserService userService;

        public SaveAttendanceTypeRequestHandler(IDatabase database, IChangeTracker tracker, IUserService userService) : base(database)
        {
            // Cleared because Handle writes to the database.
            this.ReadOnly = false;
            this.tracker = tracker;
            this.userService = userService;
        }

        public override SaveAttendanceTypeResponse Handle(SaveAttendanceTypeRequest request)
        {
            var att = request.AttendanceType;

            Change change = new Change();
            change.Priority = ChangePriority.Normal;
            change.TableName = "AttendanceType";

            if(string.IsNullOrWhiteSpace(att.Description))
            {
                att.Description = att.Code;
            }

            if(att.Guid == Guid.Empty)
            {
                att.Guid = Guid.NewGuid();
                att.FarmGuid = userService.User.FarmGuid;
                att.IsActive = true;

                Database.Insert(att);

                change.ChangeType = ChangeType.Insert;
            }
            else
            {
                // An update keeps whatever FarmGuid and IsActive the caller sent.
                Database.Update(att);

                change.ChangeType = ChangeType.Update;
            }

            // The keys match the column names in AttendanceTypeMap, so the change carries the
            // whole row rather than only the edited fields.
            change.Changes["ATT_GUID"] = att.Guid;
            change.Changes["ATT_FRM_GUID"] = att.FarmGuid;
            change.Changes["ATT_CODE"] = att.Code;
            change.Changes["ATT_NAME"] = att.Description;
            change.Changes["ATT_IS_DEFAULT"] = att.IsDefault;
            change.Changes["ATT_IS_ACTIVE"] = att.IsActive;

            tracker.Track(change);

            return new SaveAttendanceTypeResponse();
        }
    }
}
