/*
 * Result of the stock totals request: one total per contact in first-seen order, plus a grand
 * total over all contacts.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Service
{
    public class StockTransactionTotalsResponse : Response
    {
        public List<StockTransactionTotal> ContactTotals { get; set; }
        public StockTransactionTotal Total { get; set; }
    }
}
