/*
 * Empty response for an attendance save; it adds nothing to Response.
 */
namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveAttendanceResponse : ValreTra.FarmManager.Infrastructure.ServiceLayer.Response
    {
    }
}
