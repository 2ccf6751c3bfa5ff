/*
 * Request for the list of pay periods.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadPayPeriodsRequest : Request
    {
    }
}
