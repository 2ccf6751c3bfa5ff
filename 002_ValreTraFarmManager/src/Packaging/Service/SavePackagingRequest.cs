using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Infrastructure.Data.Sql;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Packaging.Service
{
    /// <summary>
    /// Saves a packaging definition
    /// </summary>
    public class SavePackagingRequest : Request
    {
        /// <summary>
        /// The packaging definition to save; it is set only through the constructor.
        /// </summary>
        public PackagingData Packaging
        {
            get;
            private set;
        }

        public SavePackagingRequest(PackagingData packaging)
        {
            Packaging = packaging;
        }

        /// <summary>
        /// Packaging definitions sync up only, the same as packaging links.
        /// </summary>
        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }
}
