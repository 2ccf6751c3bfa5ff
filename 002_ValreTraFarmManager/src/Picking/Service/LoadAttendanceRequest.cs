/*
 * Request for attendance data between two dates; the handler uses only the date parts.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadAttendanceRequest : Request
    {
        public DateTime FromDate { get; private set; }
        public DateTime ToDate { get; private set; }

        public LoadAttendanceRequest(DateTime fromDate, DateTime toDate)
        {
            FromDate = fromDate;
            ToDate = toDate;
        }
    }
}
