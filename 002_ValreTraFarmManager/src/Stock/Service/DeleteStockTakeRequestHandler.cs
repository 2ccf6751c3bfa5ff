/*
 * Hard-deletes a stock take and its detail rows, recording a delete change for every row so the
 * removal can be synced. The stock take is loaded through LoadStockTakeRequest; an unknown guid
 * returns an empty response with nothing changed.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class DeleteStockTakeRequestHandler : DatabaseRequestHandler<DeleteStockTakeRequest, DeleteStockTakeResponse>
    {
        private readonly IChangeTracker tracker;

        public DeleteStockTakeRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            this.tracker = tracker;
            ReadOnly = false;
        }

        public override DeleteStockTakeResponse Handle(DeleteStockTakeRequest request)
        {
            var stockResponse = Execute<LoadStockTakeRequest, LoadStockTakeResponse>(new LoadStockTakeRequest(request.Guid));
            var stock = stockResponse.Stock;
            if (stock == null)
            {
                // Ignore. Nothing to delete
                return new DeleteStockTakeResponse();
            }

            // Each detail gets its own change keyed by its guid, tracked before its row is
            // removed, and all details go before the parent stock row.
            foreach (var detail in stock.Details)
            {
                var change = new Change { ChangeType = ChangeType.Delete, Priority = ChangePriority.Normal, TableName = "StockDetail" };
                change.Changes["SKD_GUID"] = detail.Guid;
                tracker.Track(change);
                Database.Delete(detail);
            }


            var stockChange = new Change { ChangeType = ChangeType.Delete, Priority = ChangePriority.Normal, TableName = "Stock" };
            stockChange.Changes["STK_GUID"] = stock.Guid;
            tracker.Track(stockChange);
            Database.Delete(stock);

            return new DeleteStockTakeResponse();
        }
    }
}
