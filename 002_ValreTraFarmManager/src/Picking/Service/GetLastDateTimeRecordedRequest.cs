/*
 * Parameterless request for the latest day that has recorded time.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetLastDateTimeRecordedRequest : Request
    {
    }
}
