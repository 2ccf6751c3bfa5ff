/*
 * Records a stock take as a Stock header row plus one StockDetail row per detail, each inserted
 * and tracked as an insert change for sync. The header is written first and its Guid copied into
 * every detail's StockGuid, so details always point at their header. Guids the caller already set
 * are kept and only empty ones are generated, while FarmGuid always comes from the current user.
 * The two BuildInsert overloads are picked by argument type and map each object's fields to column
 * keys.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class AddStockTakeRequest : Request
    {
        public StockData Stock { get; private set; }

        public AddStockTakeRequest(StockData stock)
        {
            Stock = stock;
        }

        /// <summary>
        /// Marks this request with SyncDirection.Up.
        /// </summary>
        public override SyncDirection? SyncDirection => ValreTra.FarmManager.Sync.SyncDirection.Up;
    }

    public class AddStockTakeRequestHandler
        : DatabaseRequestHandler<AddStockTakeRequest, AddStockTakeResponse>
    {
        private readonly IUserService userService;
        private readonly IChangeTracker tracker;

        public AddStockTakeRequestHandler(IDatabase database, IUserService userService, IChangeTracker tracker)
            : base(database)
        {
            this.userService = userService;
            this.tracker = tracker;
            ReadOnly = false;
        }

        public override AddStockTakeResponse Handle(AddStockTakeRequest request)
        {
            var stockTake = request.Stock;
            // Guid.Empty is treated as unassigned; a non-empty Guid from the caller is kept, so
            // the caller can know the stock take's Guid before the call.
            if (stockTake.Guid == Guid.Empty)
            {
                stockTake.Guid = Guid.NewGuid();
            }
            stockTake.FarmGuid = userService.User.FarmGuid;
            Database.Insert(stockTake);

            var change = BuildInsert(stockTake);
            tracker.Track(change);

            // Details must not be null, since foreach over a null collection throws; an empty list
            // writes only the header.
            foreach (var unit in stockTake.Details)
            {
                if (unit.Guid == Guid.Empty)
                {
                    unit.Guid = Guid.NewGuid();
                }
                // Set after the header Guid is final, so each detail links to the Guid that was
                // actually inserted.
                unit.StockGuid = stockTake.Guid;
                Database.Insert(unit);

                tracker.Track(BuildInsert(unit));
            }

            return new AddStockTakeResponse();
        }

        /// <summary>
        /// The detail change holds no farm column; it reaches its header only through SKD_STK_GUID.
        /// </summary>
        private Change BuildInsert(StockDetailData stockData)
        {
            var change = new Change { ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal, TableName = "StockDetail" };
            change.Changes["SKD_GUID"] = stockData.Guid;
            change.Changes["SKD_STK_GUID"] = stockData.StockGuid;
            change.Changes["SKD_PALLET"] = stockData.Pallet;
            change.Changes["SKD_PRD_GUID"] = stockData.ProductGuid;
            change.Changes["SKD_PRA_GUID"] = stockData.ProductAuditGuid;
            change.Changes["SKD_CRATE_QUANTITY"] = stockData.CrateQuantity;
            change.Changes["SKD_CRATE_SIZE"] = stockData.CrateSize;
            change.Changes["SKD_QUANTITY"] = stockData.Quantity;
            return change;
        }

        /// <summary>
        /// Header change for the Stock table, built from the same object that was just inserted, so
        /// both hold the same values.
        /// </summary>
        private Change BuildInsert(StockData stockData)
        {
            var change = new Change { ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal, TableName = "Stock" };
            change.Changes["STK_GUID"] = stockData.Guid;
            change.Changes["STK_FRM_GUID"] = stockData.FarmGuid;
            change.Changes["STK_DATE"] = stockData.Date;
            change.Changes["STK_START_OF_DAY"] = stockData.StartOfDay;
            change.Changes["STK_CREATED_DATE"] = stockData.CreatedDate;
            change.Changes["STK_WEIGHT"] = stockData.Weight;
            change.Changes["STK_NOTES"] = stockData.Notes;
            return change;
        }
    }

    public class AddStockTakeResponse : Response
    {
    }
}
