/*
 * Carries a stock reconciliation: opening and optional closing takes, inbound and outbound
 * transactions between them, and the product list.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockResponse : Response
    {
        public StockData OpeningStock { get; set; }

        public List<StockTransactionData> StockInTransactions { get; set; }

        public List<StockTransactionData> StockOutTransactions { get; set; }

        public StockData ClosingStock { get; set; }

        public List<ProductData> Products { get; set; }
    }
}
