/*
 * Selects stock transactions between two dates, optionally narrowed by direction and contact. A
 * null direction or contact leaves that filter out of the query entirely.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using System;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTransactionsRequest : Request
    {
        public DateTime FromDate { get; private set; }

        public DateTime ToDate { get; private set; }

        public StockTransactionDirection? Direction { get; private set; }

        public StockTransactionStatus? Status { get; set; }

        public Guid? ContactGuid { get; set; }

        /// <summary>
        /// The handler compares only the Date part of each bound, so any time of day passed here
        /// has no effect.
        /// </summary>
        public GetStockTransactionsRequest(DateTime fromDate, DateTime toDate, StockTransactionDirection? direction, Guid? contactGuid = null)
        {
            FromDate = fromDate;
            ToDate = toDate;
            Direction = direction;
            ContactGuid = contactGuid;
        }
    }
}
