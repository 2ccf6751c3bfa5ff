/*
 * Holds the flattened per-product rows of a stock transaction query.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTransactionQueryResponse : Response
    {
        public List<StockTransactionQueryDetail> Details { get; set; }
    }
}
