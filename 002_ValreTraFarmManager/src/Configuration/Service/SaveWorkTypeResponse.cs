/*
 * Empty response returned once a work type has been saved, the cache entry removed and the event
 * published.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveWorkTypeResponse : Response
    {
    }
}
