/*
 * Event data holding a single Message string.
 */
namespace ValreTra.FarmManager.Sync
{
    public class SyncTriggerChanged
    {
        public string Message { get; set; }
    }
}
