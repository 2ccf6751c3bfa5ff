/*
 * SyncRan starts true, and the handler sets it false when the sync was skipped or failed.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Sync
{
    public class SyncResponse : Response
    {
        public SyncResponse()
        {
            SyncRan = true;
        }

        public bool SyncRan { get; set; }
    }

}
