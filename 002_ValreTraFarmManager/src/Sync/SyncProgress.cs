/*
 * Event data for a progress report; a null direction means the sync has begun but no upload or
 * download phase is running yet.
 */
namespace ValreTra.FarmManager.Sync
{
    public class SyncProgress
    {
        public SyncDirection? SyncDirection { get; private set; }

        public SyncProgress(SyncDirection? syncDirection)
        {
            this.SyncDirection = syncDirection;
        }
    }
}
