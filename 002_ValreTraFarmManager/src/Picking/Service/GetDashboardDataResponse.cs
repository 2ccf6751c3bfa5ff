/*
 * Wraps the DashboardData assembled by GetDashboardDataRequestHandler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetDashboardDataResponse : Response
    {
        public DashboardData Data { get; set; }
    }
}
