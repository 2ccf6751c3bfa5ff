/*
 * Result for GetAttendanceRecordsRequest, with pickers, work types and time rows as three separate
 * lists. GetTimeRecordsRequestHandler is declared against this request and response pair.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetAttendanceRecordsResponse : Response
    {
        public List<PickerData> Pickers { get; set; }

        public List<WorkTypeData> WorkTypes { get; set; }

        public List<TimeData> Time { get; set; } 
    }
}
