/*
 * Holds one picker's time rows for a day, earliest start first, as ClockOnStatusRequestHandler
 * fills it.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class ClockOnStatusResponse : Response
    {
        public List<TimeData> Time { get; set; } 
    }
}
