/*
 * Empty response returned after a work-type break has been saved and its change tracked.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveWorkTypeBreakResponse : Response
    {
    }
}
