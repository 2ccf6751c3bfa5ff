/*
 * Immutable request for a flattened per-product report of stock transactions in a date range and
 * one direction; unlike GetStockTransactionsRequest, the direction cannot be null.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTransactionQueryRequest : Request
    {
        public DateTime FromDate { get; }
        public DateTime ToDate { get; }
        public StockTransactionDirection Direction { get; }

        public GetStockTransactionQueryRequest(DateTime fromDate, DateTime toDate, StockTransactionDirection direction)
        {
            FromDate = fromDate;
            ToDate = toDate;
            Direction = direction;
        }
    }
}
