/*
 * Parameterless request for the latest date holding house or time records.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetDashboardDateRequest : Request
    {
    }
}
