/*
 * Asks for a stock transaction to be marked verified, with the sync direction fixed to Up.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class VerifyStockTransactionRequest
        : Request
    {
        /// <summary>
        /// Expression-bodied, so every instance reports Up.
        /// </summary>
        public override SyncDirection? SyncDirection => Sync.SyncDirection.Up;

        public StockTransactionData Transaction { get; private set; }

        public VerifyStockTransactionRequest(StockTransactionData transaction)
        {
            Transaction = transaction;
        }
    }
}
