/*
 * Filter for pending invoice lines: a date range, a stock direction and an optional customer.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadPendingInvoiceTransactionsRequest : Request
	{
		public LoadPendingInvoiceTransactionsRequest()
		{
			// Direction starts as Out, so callers who never set it get outgoing transactions.
			Direction = StockTransactionDirection.Out;
		}

		public StockTransactionDirection Direction { get; set; }

		public DateTime FromDate { get; set; }

		public DateTime ToDate { get; set; }

		/// <summary>
		/// Null means no customer filter, so transactions for every contact are returned.
		/// </summary>
		public ContactData Customer { get; set; }
	}
}
