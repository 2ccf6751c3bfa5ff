/*
 * Deletes a stock transaction with its detail rows, records delete changes for its detail, total
 * and header tables, and publishes StockTransactionDeleted. Details are removed with one SQL
 * statement by parent guid rather than row by row.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class DeleteStockTransactionRequestHandler : DatabaseRequestHandler<DeleteStockTransactionRequest, DeleteStockTransactionResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IEventAggregator aggregator;

        public DeleteStockTransactionRequestHandler(IDatabase database, IChangeTracker tracker, IEventAggregator aggregator): base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
            this.aggregator = aggregator;
        }

        public override DeleteStockTransactionResponse Handle(DeleteStockTransactionRequest request)
        {
            // The guid is bound to the ? placeholder, deleting every detail of this transaction in
            // one statement before the header row goes.
            Database.Execute("DELETE FROM StockTransactionDetail WHERE STD_STN_GUID=? ", request.Stock.Guid);

            Database.Delete(request.Stock);

            // The detail and total changes are keyed by the parent transaction guid, so each
            // stands for all rows of that table belonging to the transaction.
            var detailChange = new Change { ChangeType = ChangeType.Delete, Priority = ChangePriority.Normal, TableName = "StockTransactionDetail" };
            detailChange.Changes["STD_STN_GUID"] = request.Stock.Guid;
            tracker.Track(detailChange);

            var totalChange = new Change { ChangeType = ChangeType.Delete, Priority = ChangePriority.Normal, TableName = "StockTransactionTotal" };
            totalChange.Changes["STT_STN_GUID"] = request.Stock.Guid;
            tracker.Track(totalChange);

            var stockChange = new Change { ChangeType = ChangeType.Delete, Priority = ChangePriority.Normal, TableName = "StockTransaction" };
            stockChange.Changes["STN_GUID"] = request.Stock.Guid;
            tracker.Track(stockChange);

            // The event carries the caller's object, whose row is no longer in the database.
            aggregator.Publish(new StockTransactionDeleted(request.Stock));
            return new DeleteStockTransactionResponse();
        }
    }
}
