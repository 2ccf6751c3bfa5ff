/*
 * Parameterless request for the most recent day on which picking was recorded.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetLastDatePickedRequest : Request
    {
    }
}
