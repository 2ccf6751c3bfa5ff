/*
 * Parameterless request asking for every supplier row, ordered by supplier name.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetSuppliersRequest : Request
    {
    }
}
