/*
 * Writes imported minutes into the Time table and queues each write for sync. For each picker and
 * minutes pair it looks up that picker's Time row for the date and either inserts a new row or
 * overwrites the existing one. Every row gets a fixed 07:00 start, an end of start plus the
 * minutes, and zero breaks. For example, 450 minutes gives 07:00 to 14:30 with Total 450. Each
 * database write is followed by a low-priority Change for the Time table. TimeImported is
 * published once after the loop, even when Data is empty.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class ImportTimeRequestHandler : DatabaseRequestHandler<ImportTimeRequest, ImportTimeResponse>
    {
        private readonly IChangeTracker changeTracker;
        private readonly IUserService userService;
        private readonly IDeviceInfo deviceInfo;
        private readonly IEventAggregator aggregator;

        public ImportTimeRequestHandler(IDatabase database, IChangeTracker changeTracker, IUserService userService, IDeviceInfo deviceInfo, IEventAggregator aggregator) : base(database)
        {
            this.changeTracker = changeTracker;
            this.userService = userService;
            this.deviceInfo = deviceInfo;
            this.aggregator = aggregator;
        }

        public override ImportTimeResponse Handle(ImportTimeRequest request)
        {
            // The start is always 07:00 on the request date. Minutes beyond 1020 roll EndTime past
            // midnight into the next day.
            var startTime = new DateTime(request.Date.Year, request.Date.Month, request.Date.Day, 7, 0, 0);
            foreach (var entry in request.Data)
            {
                // The row is matched on the picker and the date part only, so at most the first
                // existing row for that day is reused.
                var time = Database.Query<TimeData>("SELECT * FROM Time WHERE TMS_PKR_GUID=? AND TMS_DATE=?", entry.Item1.Guid, request.Date.Date).FirstOrDefault();
                if (time == null)
                {
                    // New rows take the device, farm and the picker's current work type. Total and
                    // the start-to-end span both equal the imported minutes.
                    time = new TimeData
                    {
                        Guid = Guid.NewGuid(),
                        DeviceGuid = deviceInfo.UniqueIdentity,
                        Date = request.Date.Date,
                        FarmGuid = userService.User.FarmGuid,
                        PickerGuid = entry.Item1.Guid,
                        WorkTypeGuid = entry.Item1.WorkTypeGuid,
                        StartTime = startTime,
                        EndTime = startTime.AddMinutes(entry.Item2),
                        Breaks = 0,
                        Total = entry.Item2
                    };
                    // The row is written before the change is tracked, so the Change values match
                    // what was stored.
                    Database.Insert(time);
                    var insertChange = new Change
                    {
                        TableName = "Time",
                        ChangeType = ChangeType.Insert,
                        Priority = ChangePriority.Low
                    };
                    insertChange.Changes.Add("TMS_GUID", time.Guid);
                    insertChange.Changes.Add("TMS_DEV_GUID", time.DeviceGuid);
                    insertChange.Changes.Add("TMS_FRM_GUID", time.FarmGuid);
                    insertChange.Changes.Add("TMS_PKR_GUID", time.PickerGuid);
                    // The work type column is left out of the change when the picker has none.
                    if (time.WorkTypeGuid.HasValue)
                    {
                        insertChange.Changes.Add("TMS_WKT_GUID", time.WorkTypeGuid.Value);
                    }
                    insertChange.Changes.Add("TMS_DATE", time.Date);
                    // Times are sent as short time strings; only the time of day travels, so an
                    // end past midnight loses its day.
                    insertChange.Changes.Add("TMS_STARTTIME", time.StartTime.Value.ToShortTimeString());
                    insertChange.Changes.Add("TMS_ENDTIME", time.EndTime.Value.ToShortTimeString());
                    insertChange.Changes.Add("TMS_BREAKS", time.Breaks);
                    insertChange.Changes.Add("TMS_TOTAL", time.Total);
                    changeTracker.Track(insertChange);
                }
                else
                {
                    // An existing row keeps its device, farm, picker and work type; only the time
                    // fields are overwritten.
                    time.StartTime = startTime;
                    time.EndTime = startTime.AddMinutes(entry.Item2);
                    time.Breaks = 0;
                    time.Total = entry.Item2;
                    Database.Update(time);
                    var updateChange = new Change
                    {
                        TableName = "Time",
                        ChangeType = ChangeType.Update,
                        Priority = ChangePriority.Low
                    };
                    // The update change carries the row key plus the four fields that were
                    // rewritten.
                    updateChange.Changes.Add("TMS_GUID", time.Guid);
                    updateChange.Changes.Add("TMS_STARTTIME", time.StartTime.Value.ToShortTimeString());
                    updateChange.Changes.Add("TMS_ENDTIME", time.EndTime.Value.ToShortTimeString());
                    updateChange.Changes.Add("TMS_BREAKS", time.Breaks);
                    updateChange.Changes.Add("TMS_TOTAL", time.Total);
                    changeTracker.Track(updateChange);
                }
            }
            aggregator.Publish(new TimeImported());
            return new ImportTimeResponse();
        }
    }
}
