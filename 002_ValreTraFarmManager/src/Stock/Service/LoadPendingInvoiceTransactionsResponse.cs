/*
 * Response that holds the built invoices.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadPendingInvoiceTransactionsResponse : Response
	{
		public LoadPendingInvoiceTransactionsResponse(List<Invoice> invoices)
		{
			// A null list is rejected here, but the public setter can still replace it later.
			this.Invoices = invoices ?? throw new ArgumentNullException(nameof(invoices));
		}

		public List<Invoice> Invoices { get; set; }
	}
}
