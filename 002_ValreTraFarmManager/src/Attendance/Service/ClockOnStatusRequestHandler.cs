/*
 * Reads one picker's time rows for a single day, both open and closed, with no writes. The query
 * returns them oldest start first.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class ClockOnStatusRequestHandler : DatabaseRequestHandler<ClockOnStatusRequest, ClockOnStatusResponse>
    {
        public ClockOnStatusRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override ClockOnStatusResponse Handle(ClockOnStatusRequest request)
        {
            // There is no filter on TMS_ENDTIME, so the list can hold an open row alongside closed
            // ones. An empty list means the picker has not clocked on that day.
            List<TimeData> workTypeData = Database.Query<TimeData>("SELECT * FROM Time where TMS_DATE=? AND TMS_PKR_GUID=? ORDER BY Time.TMS_STARTTIME ASC", request.Time.Date, request.Picker.Guid);

            return new ClockOnStatusResponse { Time = workTypeData };
        }
    }
}
