/*
 * Request carrying the stock transaction to delete; its sync direction is always Up.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class DeleteStockTransactionRequest : Request
    {
        public StockTransactionData Stock { get; private set; }

        public DeleteStockTransactionRequest(StockTransactionData stock)
        {
            // Rejecting null here lets the handler read Stock.Guid without checking.
            if (stock == null)
                throw new ArgumentNullException(nameof(stock));
            Stock = stock;
        }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Up; }
        }
    }
}
