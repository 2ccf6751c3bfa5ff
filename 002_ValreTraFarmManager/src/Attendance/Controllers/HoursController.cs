/*
 * Controller for the hours view; its Start has an empty body, so it sends no requests and shows
 * nothing itself.
 */
using ValreTra.FarmManager.Attendance.Views;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Controllers
{
    public class HoursController : Controller<IHoursView>
    {
        public void Start()
        {
            
        }
    }
}
