/*
 * Starts a new time record for a picker. Handle builds a TimeData with a fresh Guid, the current
 * user's farm, this device's identity, and the request's date and start time. It inserts the row
 * and then tracks a low-priority Insert change with the same values. ClockOffRequestHandler later
 * closes the record by finding a row for that picker and date that has no end time.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class ClockOnRequestHandler : DatabaseRequestHandler<ClockOnRequest, ClockOnResponse>
    {
        readonly IChangeTracker changeTracker;
        readonly IUserService userService;
        readonly IDeviceInfo deviceInfo;

        public ClockOnRequestHandler(IDatabase database, IChangeTracker changeTracker, IUserService userService, IDeviceInfo deviceInfo) : base(database)
        {
            this.changeTracker = changeTracker;
            this.userService = userService;
            this.deviceInfo = deviceInfo;
        }

        public override ClockOnResponse Handle(ClockOnRequest request)
        {
            TimeData timeData = new TimeData();
            timeData.Guid = System.Guid.NewGuid();
            timeData.PickerGuid = request.Picker.Guid;
            timeData.FarmGuid = userService.User.FarmGuid;
            timeData.DeviceGuid = deviceInfo.UniqueIdentity;
            // Only the date part is stored here. ClockOff and ClockOnStatus match rows on this
            // value against the request time's date part.
            timeData.Date = request.Time.Date;
            timeData.StartTime = request.Time;

            // Work type order: the request's Type wins, then the picker's default. If both are
            // missing, WorkTypeGuid stays unset and the row has no breaks deducted at clock-off.
            if (request.Type != null)
            {
                timeData.WorkTypeGuid = request.Type.Guid;
            }
            else if (request.Picker.WorkTypeGuid != null)
            {
                timeData.WorkTypeGuid = request.Picker.WorkTypeGuid;
            }
            
            Database.Insert(timeData);

            Change change = new Change();
            change.TableName = "Time";
            change.ChangeType = ChangeType.Insert;
            change.Priority = ChangePriority.Low;
            change.Changes.Add("TMS_GUID", timeData.Guid);
            change.Changes.Add("TMS_DEV_GUID", timeData.DeviceGuid);
            change.Changes.Add("TMS_FRM_GUID", timeData.FarmGuid);
            change.Changes.Add("TMS_PKR_GUID", timeData.PickerGuid);

            // The column is added only when a work type exists, so the change never carries a null
            // TMS_WKT_GUID entry.
            if (timeData.WorkTypeGuid != null)
            {
                change.Changes.Add("TMS_WKT_GUID", timeData.WorkTypeGuid.Value);
            }

            change.Changes.Add("TMS_DATE", timeData.Date);
            // Sent as a short time string in the current culture, matching the format
            // ClockOffRequestHandler uses for end times.
            change.Changes.Add("TMS_STARTTIME", timeData.StartTime.Value.ToShortTimeString());
            change.Changes.Add("TMS_HSE_GUID", timeData.HouseGuid);

            changeTracker.Track(change);

            return new ClockOnResponse();
        }
    }
}
