/*
 * Saves one time entry. It copies key GUIDs from the attached picker and work type and works out
 * Breaks and Total in minutes. It inserts the row when it has no GUID yet and updates it
 * otherwise, then queues a low-priority Change with the column values for sync. New rows take
 * their farm from the current user and their device from the device identity.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using System;
using System.Linq;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveTimeRequestHandler : DatabaseRequestHandler<SaveTimeRequest, SaveTimeResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IUserService userService;
        private readonly IDeviceInfo deviceInfo;

        public SaveTimeRequestHandler(IDatabase database, IChangeTracker tracker, IUserService userService, IDeviceInfo deviceInfo) : base(database)
        {
            // Cleared because Handle writes to the database.
            this.ReadOnly = false;
            this.tracker = tracker;
            this.userService = userService;
            this.deviceInfo = deviceInfo;
        }

        public override SaveTimeResponse Handle(SaveTimeRequest request)
        {
            var time = request.Time;
            Change change = new Change();
            change.TableName = "Time";
            change.Priority = ChangePriority.Low;

            // Picker must be set; WorkType may be null, which leaves WorkTypeGuid null.
            time.PickerGuid = time.Picker.Guid;
            time.WorkTypeGuid = time.WorkType?.Guid;

            if (request.DeductBreaks)
            {
                this.CalculateTotalAndBreaks(time, time.WorkType);
            }
            else
            {
                this.CalculateTotalAndBreaks(time, null);
            }
            
            if(time.Guid == Guid.Empty)
            {
                time.Guid = Guid.NewGuid();
                time.FarmGuid = userService.User.FarmGuid;
                time.DeviceGuid = deviceInfo.UniqueIdentity;

                Database.Insert(time);
                change.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(time);
                change.ChangeType = ChangeType.Update;
            }

            change.Changes.Add("TMS_GUID", time.Guid);
            change.Changes.Add("TMS_DEV_GUID", time.DeviceGuid);
            change.Changes.Add("TMS_FRM_GUID", time.FarmGuid);
            change.Changes.Add("TMS_PKR_GUID", time.PickerGuid);
            change.Changes.Add("TMS_DATE", time.Date.Date);
            // Times are sent as short time strings in the current culture's format, or as an empty
            // string when missing; the date is sent without its time part.
            change.Changes.Add("TMS_STARTTIME", time.StartTime.HasValue ? time.StartTime.Value.ToShortTimeString() : string.Empty);
            change.Changes.Add("TMS_ENDTIME", time.EndTime.HasValue ? time.EndTime.Value.ToShortTimeString() : string.Empty);
            change.Changes.Add("TMS_BREAKS", time.Breaks);
            change.Changes.Add("TMS_TOTAL", time.Total);
            // HouseGuid is sent even when null, whereas the work type column is added only when it
            // has a value.
            change.Changes.Add("TMS_HSE_GUID", time.HouseGuid);
            
            if(time.WorkTypeGuid.HasValue)
            {
                change.Changes.Add("TMS_WKT_GUID", time.WorkTypeGuid.Value);
            }

            tracker.Track(change);
            
            return new SaveTimeResponse();
        }

        private void CalculateTotalAndBreaks(TimeData time, WorkTypeData workType)
        {
            // Without both ends of the span no time can be counted, so both values are zeroed,
            // whatever Breaks the caller set.
            if (!time.StartTime.HasValue || !time.EndTime.HasValue)
            {
                time.Breaks = 0;
                time.Total = 0;

                return;
            }

            // Only the time of day is compared, so 08:00 to 12:30 gives 270 minutes whatever the
            // dates; an end earlier in the day than the start gives a negative count.
            int totalMinutes = (int)(time.EndTime.Value.TimeOfDay.TotalMinutes - time.StartTime.Value.TimeOfDay.TotalMinutes);
            
            if(workType != null)
            { 
                // Only breaks that are not at a set time, have a fixed duration and start within
                // the worked span count. With 270 worked minutes, a 15-minute break at 120 and a
                // 30-minute break at 240 give 45, and a break at 300 is skipped.
                int breakDuration = this.Database.Query<WorkTypeBreakData>("SELECT * FROM WorkTypeBreak WHERE BRK_WKT_GUID=?", workType.Guid)
                    .Where(workTypeBreakData => !workTypeBreakData.IsSetTime && workTypeBreakData.IsFixedDuration && workTypeBreakData.TimeFromStart <= totalMinutes)
                    .Sum(workTypeBreakData => workTypeBreakData.FixedDuration);

                time.Breaks = breakDuration;
            }
            
            // When no work type is passed, Breaks keeps its incoming value. In the example above,
            // Total becomes 270 - 45 = 225.
            time.Total = totalMinutes - time.Breaks;
        }
    }
}
