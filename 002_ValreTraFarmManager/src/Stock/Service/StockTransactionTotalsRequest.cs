/*
 * Request for stock transaction totals between two dates, with a receipts flag; all three values
 * are fixed at construction.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
	public class StockTransactionTotalsRequest : Request
	{
		public DateTime FromDate { get; private set; }

		public DateTime ToDate { get; private set; }

		public bool Receipts { get; private set; }

		public StockTransactionTotalsRequest(DateTime fromDate, DateTime toDate, bool receipts)
		{
			this.FromDate = fromDate;
			this.ToDate = toDate;
			this.Receipts = receipts;
		}
	}
 }
