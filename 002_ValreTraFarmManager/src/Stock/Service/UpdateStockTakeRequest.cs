/*
 * Carries a stock-take header and its detail rows, both set only at construction, and is marked
 * for upward sync.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateStockTakeRequest : Request
    {
        public StockData Stock { get; private set; }

        /// <summary>
        /// Detail rows belong to Stock. Neither value is checked for null here.
        /// </summary>
        public List<StockDetailData> Detail { get; private set; }

        public UpdateStockTakeRequest(StockData stock, List<StockDetailData> detail)
        {
            Stock = stock;
            Detail = detail;
        }

        public override SyncDirection? SyncDirection => global::ValreTra.FarmManager.Sync.SyncDirection.Up;
    }
}
