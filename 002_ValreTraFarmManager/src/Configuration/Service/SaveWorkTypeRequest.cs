/*
 * Request to insert or update one work type. The constructor stores the WorkTypeData as given, and
 * SyncDirection always returns Sync.SyncDirection.Up.
 */
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveWorkTypeRequest : Request
    {
        public SaveWorkTypeRequest(WorkTypeData workTypeData)
        {
            WorkType = workTypeData;
        }

        public WorkTypeData WorkType { get; private set; }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Up; }
        }
    }
}
