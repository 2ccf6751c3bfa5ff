/*
 * Payload-free event that SaveWorkTypeRequestHandler publishes after a work type has been saved.
 */
namespace ValreTra.FarmManager.Configuration.Events
{
    public class WorkTypeUpdated { }
}
