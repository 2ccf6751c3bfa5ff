/*
 * Event with no data, published once when a sync starts its work.
 */
namespace ValreTra.FarmManager.Sync
{
    public class SyncStart
    {
        public SyncStart()
        {
        }
    }
}
