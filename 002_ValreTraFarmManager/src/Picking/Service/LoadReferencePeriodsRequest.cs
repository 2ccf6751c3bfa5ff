/*
 * Takes no parameters, because the handler lists every reference period.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodsRequest : Request
    {

    }
}
