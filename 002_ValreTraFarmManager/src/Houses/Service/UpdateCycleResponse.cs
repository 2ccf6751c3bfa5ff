/*
 * Empty response returned once the cycle has been written and any change tracked.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class UpdateCycleResponse : Response
    {
    }
}
