/*
 * Selects the date range for timesheets. WorkType, when set, keeps only pickers whose default work
 * type matches it.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetTimesheetsRequest : Request
    {
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public WorkTypeData WorkType { get; set; }
    }
}
