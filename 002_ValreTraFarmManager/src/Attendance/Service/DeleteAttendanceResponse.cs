/*
 * Empty acknowledgement returned once the attendance delete is tracked.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class DeleteAttendanceResponse : Response
    {
    }
}
