/*
 * Response that carries one HouseCycleDetails value in its Cycle property, for a caller asking
 * about a single house cycle.
 */
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetCycleDetailsResponse : Response
    {
        public HouseCycleDetails Cycle { get; set; }
    }
}
