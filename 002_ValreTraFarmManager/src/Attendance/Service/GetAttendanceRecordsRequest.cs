/*
 * Asks for attendance data for one date, which is set at construction and cannot be changed
 * afterwards.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetAttendanceRecordsRequest : Request
    {
        public DateTime Date { get; private set; }

        public GetAttendanceRecordsRequest(DateTime date)
        {
            Date = date;
        }
    }
}
