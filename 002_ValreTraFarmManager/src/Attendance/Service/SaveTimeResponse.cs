/*
 * Empty response for a time entry save; it adds nothing to Response.
 */
namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveTimeResponse : ValreTra.FarmManager.Infrastructure.ServiceLayer.Response
    {
    }
}
