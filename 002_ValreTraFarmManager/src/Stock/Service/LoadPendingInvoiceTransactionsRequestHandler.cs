/*
 * Builds one invoice per contact from completed or verified stock transactions in a date range.
 * The SQL is assembled from three fragments, and the argument list must follow the same order as
 * the placeholders. The rows come back sorted by contact, and each run of rows with the same
 * contact becomes one invoice that sums weight and value. The invoices are then sorted by contact
 * name and their lines by date, reference and product order. Contacts with a blank system code are
 * dropped.
 */
using ValreTra.FarmManager.Infrastructure;
using System.Linq;
using System;
using ValreTra.FarmManager.Infrastructure.Data;
using System.Collections.Generic;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadPendingInvoiceTransactionsRequestHandler : DatabaseRequestHandler<LoadPendingInvoiceTransactionsRequest, LoadPendingInvoiceTransactionsResponse>
	{
		/// <summary>
		/// Sums quantity per transaction line and product, and takes the largest crate size and
		/// unit weight; its two placeholders are the from and to dates.
		/// </summary>
		string query = "select stn_con_guid [ContactGuid], stn_guid[TransactionGuid], STN_DATE[Date], STN_INTAKE_DATE [IntakeDate], STN_REFERENCE[Reference], STD_CODE[Code], STD_PRD_GUID [ProductGuid], max(std_crate_size) [CrateSize],STD_UNIT_VALUE [UnitValue], max(STD_UNIT_WEIGHT)[UnitWeight], sum(STD_QUANTITY) [Quantity] from StockTransaction inner join StockTransactionDetail on std_stn_guid=stn_Guid where stn_date>=? and stn_date<=? ";
		/// <summary>
		/// Inserted between the date clause and the direction clause only when a customer is given,
		/// which adds one extra placeholder.
		/// </summary>
		string contactFilter = "and STN_CON_GUID=? ";
		/// <summary>
		/// The ordering by stn_con_guid is what lets the row callback open a new invoice whenever
		/// the contact changes.
		/// </summary>
		string groupBy = " and STN_DIRECTION=? and (STN_STATUS=? OR STN_STATUS=?) group by  stn_con_guid, STN_STATUS, stn_guid, STN_DATE, STN_INTAKE_DATE, STN_REFERENCE, STD_CODE, STD_PRD_GUID, STD_UNIT_VALUE order by stn_con_guid, stn_date";

		public LoadPendingInvoiceTransactionsRequestHandler(IDatabase database)
			: base(database)
		{

		}

		public override LoadPendingInvoiceTransactionsResponse Handle(LoadPendingInvoiceTransactionsRequest request)
		{
			var invoices = new List<Entities.Invoice>();
			// ToDictionary throws if two contacts share a Guid, and the lookup below throws if a
			// row names a contact that is not in this list.
			var contacts = Execute<GetContactsRequest, GetContactsResponse>(new GetContactsRequest()).Contacts.ToDictionary(c => c.Guid);
			var products = Execute<Picking.Service.GetProductsRequest, Picking.Service.GetProductsResponse>(new Picking.Service.GetProductsRequest()).Products.ToDictionary(p => p.Guid);

			var sql = query;
			var args = new List<object>();
			// Only the date part is passed, so any time of day on FromDate or ToDate is dropped.
			args.Add(request.FromDate.Date);
			args.Add(request.ToDate.Date);

			if (request.Customer != null)
			{
				sql += contactFilter;
				args.Add(request.Customer.Guid);
			}
			// Argument order must stay from, to, optional customer, direction, Complete, Verified,
			// to match the placeholders in query, contactFilter and groupBy.
			args.Add(request.Direction);
			args.Add(StockTransactionStatus.Complete);
			args.Add(StockTransactionStatus.Verified);
			sql += groupBy;

			Entities.Invoice invoice = null;
			Database.Query<Entities.InvoiceDetail>(sql, (i) => {

				// Because rows arrive sorted by contact, a changed ContactGuid marks the start of
				// the next customer's invoice.
				if (invoice == null || invoice.Contact.Guid != i.ContactGuid)
				{
					invoice = new Entities.Invoice();
					invoice.Contact = contacts[i.ContactGuid];
					invoice.Value = 0;
					invoice.Weight = 0;
					invoice.Details = new List<Entities.InvoiceDetail>();
					invoices.Add(invoice);
				}

				i.Product = products[i.ProductGuid];
				// The unit weight read from the query is replaced by the product's weight in
				// kilograms.
				i.UnitWeight = i.Product.Weight.ToKg();

				invoice.Details.Add(i);
				// For example, 3 units of a 2 kg product add 6 kg, and at a unit value of 1.50
				// they add 4.50 to the value.
				invoice.Weight += i.Product.Weight.ToKg() * (decimal)i.Quantity;
				invoice.Value += i.UnitValue * (decimal)i.Quantity;
			}, args.ToArray());

			//order the invoices by customer and the details by date, reference and product order
			invoices.Sort((l, r) => { return string.CompareOrdinal(l.Contact.Name, r.Contact.Name); });
			foreach (var current in invoices)
			{
				// Sorts by Date, then Reference, then the product's Order.
				current.Details = current.Details.OrderBy(d => d.Date).ThenBy(d => d.Reference).ThenBy(d => d.Product.Order).ToList();
			}

			var validInvoice = new List<Entities.Invoice>();

			foreach (var current in invoices)
			{
				// The null-conditional guards a null contact, which is then excluded like a blank
				// code.
				if (!string.IsNullOrWhiteSpace(current.Contact?.SystemCode))
				{
					validInvoice.Add(current);
				}
			}
			return new LoadPendingInvoiceTransactionsResponse(validInvoice);
		}
	}
}
