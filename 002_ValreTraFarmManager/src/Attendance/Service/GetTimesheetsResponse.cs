/*
 * Holds the per-picker timesheets built by GetTimesheetsRequestHandler, with totals already
 * calculated.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Entities;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetTimesheetsResponse : Response
    {
        public List<Timesheet> Timesheets { get; set; }
    }
}
