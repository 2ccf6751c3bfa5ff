/*
 * Stores one packaging hire record for the current user's farm and queues a matching change. The
 * handler decides between insert and update from the record's Guid and writes the row. It then
 * builds a Change holding every hire column and passes it to the change tracker.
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
    /// Saves a packaging hire record
    /// </summary>
    public class SavePackagingHireRequest : Request
    {
        public PackagingHireData Record
        {
            get;
            private set;
        }

        public SavePackagingHireRequest(PackagingHireData record)
        {
            Record = record;
        }
    }

    /// <summary>
    /// Response to a save packaging hire request
    /// </summary>
    public class SavePackagingHireResponse : Response
    {
    }

    /// <summary>
    /// Handle a SavePackagingHireRequest
    /// </summary>
    public class SavePackagingHireRequestHandler : DatabaseRequestHandler<SavePackagingHireRequest, SavePackagingHireResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IUserService user;

        public SavePackagingHireRequestHandler(IDatabase database, IChangeTracker tracker, IUserService user)
            : base(database)
        {
            this.tracker = tracker;
            this.user = user;
            ReadOnly = false;
        }

        public override SavePackagingHireResponse Handle(SavePackagingHireRequest request)
        {
            var hire = request.Record;
            // The farm always comes from the current user, overwriting whatever the caller set, on
            // both insert and update.
            hire.FarmGuid = user.User.FarmGuid;

            var change = new Change();

            change.Priority = ChangePriority.Normal;
            change.TableName = "PackagingHire";
            
            if (hire.Guid == Guid.Empty)
            {
                // The new Guid is assigned before Insert, so the stored row and the tracked change
                // carry the same key.
                hire.Guid = Guid.NewGuid();
                change.ChangeType = ChangeType.Insert;
                Database.Insert(hire);
            }
            else
            {
                change.ChangeType = ChangeType.Update;
                Database.Update(hire);
            }

            // The change is filled after the write, so an insert records the generated Guid. The
            // keys are the PackagingHire column names.
            change.Changes.Add("PAH_GUID", hire.Guid);
            change.Changes.Add("PAH_FRM_GUID", user.User.FarmGuid);
            change.Changes.Add("PAH_CON_GUID", hire.ContactGuid);
            change.Changes.Add("PAH_PAK_GUID", hire.PackagingGuid);
            change.Changes.Add("PAH_DATE", hire.Date);
            change.Changes.Add("PAH_BALANCE_OPENING", hire.BalanceOpening);
            change.Changes.Add("PAH_QUANTITY_IN", hire.QuantityIn);
            change.Changes.Add("PAH_QUANTITY_OUT", hire.QuantityOut);
            change.Changes.Add("PAH_BALANCE_CLOSING", hire.BalanceClosing);
            // Reached only if Insert or Update did not throw, so a failed write queues no change.
            tracker.Track(change);

            return new SavePackagingHireResponse();
        }
    }
}
