/*
 * Holds the time rows returned by GetTimeRequestHandler, ordered by date.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetTimeResponse : Response
    {
        public List<TimeData> Time { get; set; } 
    }
}
