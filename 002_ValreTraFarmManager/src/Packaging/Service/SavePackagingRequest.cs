/*
 * Persists a packaging definition and records a change covering every packaging column. The
 * request reports an Up sync direction. The handler's insert path alone generates the Guid and
 * stamps the farm before writing.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Infrastructure.Data.Sql;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Packaging.Service
{
    /// <summary>
    /// Saves a packaging definition
    /// </summary>
    public class SavePackagingRequest : Request
    {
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
        /// Fixed at Up for every packaging save, as for link saves.
        /// </summary>
        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }

    /// <summary>
    /// Response to a save packaging request
    /// </summary>
    public class SavePackagingResponse : Response
    {
    }

    /// <summary>
    /// Handle a SavePackagingRequest: inserts packaging with an empty Guid for the user's farm, else
    /// updates it, and tracks the full row for sync.
    /// </summary>
    public class SavePackagingRequestHandler : DatabaseRequestHandler<SavePackagingRequest, SavePackagingResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IUserService userService;

        public SavePackagingRequestHandler(IDatabase database, IChangeTracker tracker, IUserService userService)
            : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
            this.userService = userService;
        }

        public override SavePackagingResponse Handle(SavePackagingRequest request)
        {
            var packaging = request.Packaging;

            var change = new Change();

            if (packaging.Guid == Guid.Empty)
            {
                // The Guid and farm are set before Insert, so both the row and the change carry
                // them.
                packaging.Guid = Guid.NewGuid();
                // The farm is stamped only on insert; an update keeps the FarmGuid the caller
                // sent, and that value goes into PAK_FRM_GUID below.
                packaging.FarmGuid = userService.User.FarmGuid;
                Database.Insert(packaging);
                change.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(packaging);
                change.ChangeType = ChangeType.Update;
            }

            change.TableName = "Packaging";
            change.Priority = ChangePriority.Normal;

            // The change is built after the write, so a new row's generated Guid and farm are
            // included. The keys are the Packaging column names.
            change.Changes.Add("PAK_GUID", packaging.Guid);
            change.Changes.Add("PAK_FRM_GUID", packaging.FarmGuid);
            change.Changes.Add("PAK_DESCRIPTION", packaging.Description);
            change.Changes.Add("PAK_COST", packaging.Cost);
            // IsHired is the flag GetPackagingHireBalanceRequestHandler compares with "Y" to
            // decide which packaging counts as hired.
            change.Changes.Add("PAK_IS_HIRED", packaging.IsHired);
            change.Changes.Add("PAK_SYSTEM_CODE", packaging.SystemCode);
            // Skipped if Insert or Update throws, so a failed write queues no change.
            tracker.Track(change);

            return new SavePackagingResponse();
        }
    }
}
