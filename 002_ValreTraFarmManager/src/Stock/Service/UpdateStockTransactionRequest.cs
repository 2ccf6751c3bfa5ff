/*
 * Carries a stock transaction to save, together with the detail and total rows to delete, for
 * UpdateStockTransactionRequestHandler. SyncDirection defaults to Up, but a caller can pass
 * another value or null.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateStockTransactionRequest
        : Request
    {
        /// <summary>
        /// Either delete list may be null; the handler skips a null list.
        /// </summary>
        public UpdateStockTransactionRequest(StockTransactionData transaction,
                                             List<StockTransactionDetailData> detailsToDelete,
                                             List<StockTransactionTotalData> totalsToDelete,
                                             SyncDirection? sync = Sync.SyncDirection.Up)
        {
            Transaction     = transaction;
            DetailsToDelete = detailsToDelete;
            TotalsToDelete  = totalsToDelete;
            SyncDirection   = sync;
        }

        public List<StockTransactionDetailData> DetailsToDelete { get; private set; }

        public List<StockTransactionTotalData> TotalsToDelete { get; private set; }

        /// <summary>
        /// Get-only override, set once by the constructor from the sync argument.
        /// </summary>
        public override SyncDirection? SyncDirection { get; }

        public StockTransactionData Transaction { get; private set; }
    }
}
