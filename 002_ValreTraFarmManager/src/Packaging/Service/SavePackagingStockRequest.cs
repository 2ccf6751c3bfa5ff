using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Packaging.Service
{
    /// <summary>
    /// Saves a delivery of packaging stock
    /// </summary>
    public class SavePackagingStockRequest : Request
    {
        public PackagingStockData Stock
        {
            get;
            private set;
        }

        public SavePackagingStockRequest(PackagingStockData stock)
        {
            Stock = stock;
        }

        /// <summary>
        /// Changes to packaging stock are sent up only.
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
    /// Response to a save packaging stock request
    /// </summary>
    public class SavePackagingStockResponse : Response
    {
    }

    /// <summary>
    /// Handle a SavePackagingStockRequest: inserts a stock row with an empty Guid, else updates it,
    /// and tracks the full row for sync.
    /// </summary>
    public class SavePackagingStockRequestHandler : DatabaseRequestHandler<SavePackagingStockRequest, SavePackagingStockResponse>
    {
        private readonly IChangeTracker tracker;

        public SavePackagingStockRequestHandler(IDatabase database, IChangeTracker tracker)
            : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
        }

        public override SavePackagingStockResponse Handle(SavePackagingStockRequest request)
        {
            var stock = request.Stock;

            var change = new Change();

            if (stock.Guid == Guid.Empty)
            {
                stock.Guid = Guid.NewGuid();
                Database.Insert(stock);
                change.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(stock);
                change.ChangeType = ChangeType.Update;
            }

            change.TableName = "PackagingStock";
            change.Priority = ChangePriority.Normal;

            change.Changes.Add("PST_GUID", stock.Guid);
            change.Changes.Add("PST_FRM_GUID", stock.FarmGuid);
            change.Changes.Add("PST_PAK_GUID", stock.PackagingGuid);
            change.Changes.Add("PST_SUPPLIER", stock.Supplier);
            change.Changes.Add("PST_REFERENCE", stock.Reference);
            change.Changes.Add("PST_DATE", stock.Date);
            change.Changes.Add("PST_QUANTITY", stock.Quantity);
            change.Changes.Add("PST_QUANTITY_REMAINING", stock.QuantityRemaining);
            change.Changes.Add("PST_COST", stock.Cost);
            tracker.Track(change);

            return new SavePackagingStockResponse();
        }
    }
}
