/*
 * Holds the active attendance types, ordered by code, returned by
 * GetAttendanceTypesRequestHandler.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetAttendanceTypesResponse : Response
    {
        public List<AttendanceType> Types { get; set; }
    }
}
