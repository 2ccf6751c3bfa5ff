/*
 * Request with no parameters for the active attendance types, served by
 * GetAttendanceTypesRequestHandler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetAttendanceTypesRequest : Request
    {
        public GetAttendanceTypesRequest()
        {
        }
    }
}
