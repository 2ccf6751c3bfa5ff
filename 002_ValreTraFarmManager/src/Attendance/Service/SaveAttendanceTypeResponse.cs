/*
 * Empty response for an attendance type save; it adds nothing to Response.
 */
namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveAttendanceTypeResponse : ValreTra.FarmManager.Infrastructure.ServiceLayer.Response
    {
    }
}
