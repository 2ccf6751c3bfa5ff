/*
 * Loads one stock transaction with its contact, detail lines and totals, and fills each line from
 * the product list. When the transaction has details but no stored totals, it builds totals by
 * grouping the details and pricing them from the contact's product prices. A missing transaction
 * skips all of this and returns null.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;
using System.Linq;
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadStockTransactionRequestHandler : DatabaseRequestHandler<LoadStockTransactionRequest, LoadStockTransactionResponse>
	{
		public LoadStockTransactionRequestHandler(IDatabase database)
			: base(database)
		{
		}

		public override LoadStockTransactionResponse Handle(LoadStockTransactionRequest request)
		{
			var tran = Database.Get<StockTransactionData>(request.Guid);
            
			var products = Execute<Picking.Service.GetProductsRequest, Picking.Service.GetProductsResponse>(new Picking.Service.GetProductsRequest());
			var prds = products.Products.ToDictionary(p => p.Guid);

			if (tran != null)
			{
				// Reuses the contact handler, which also loads the product list the contact comes
				// with; a null ContactGuid passes the Guid's default value.
				var contact = Execute<LoadContactRequest, LoadContactResponse>(new LoadContactRequest(tran.ContactGuid.GetValueOrDefault()));
				tran.Contact = contact.Contact;

				// Details come ordered by pallet and then product order; the join restricts them
				// to lines whose product exists, but the prds indexer still throws if a product is
				// missing from the loaded list.
				tran.Details.AddRange(Database.Query<StockTransactionDetailData>("SELECT StockTransactionDetail.* FROM StockTransactionDetail inner join Product on prd_guid = STD_PRD_GUID where STD_STN_GUID=? ORDER BY STD_PALLET, PRD_ORDER", (a) => {
					var prod = prds[a.ProductGuid];
					a.ProductName = prod.Name;
					a.Product = prod;
					// A null or zero unit weight falls back to the product's weight.
					if (a.UnitWeight.GetValueOrDefault() == 0)
					{
						a.UnitWeight = prod.Weight;
					}
				}, request.Guid));

				tran.Totals.AddRange(Database.Query<StockTransactionTotalData>(
										"SELECT StockTransactionTotal.* FROM StockTransactionTotal where STT_STN_GUID=? ", (a) => {
											// TryGetValue leaves totals for unknown products
											// without a name instead of throwing.
											if (prds.TryGetValue(a.ProductGuid, out var product))
											{
												a.ProductName = product.Name; 
                                                if(a.UnitWeight == 0)
                                                {
                                                    a.UnitWeight = product.Weight;
                                                }
                                            }
										}, request.Guid));

				// Derived totals are built only when none are stored, so stored totals are never
				// mixed with computed ones.
				if (tran.Totals.Count == 0 && tran.Details.Count > 0)
				{
					var products2 = new Dictionary<Guid, ContactProductData>();
					if (tran.Contact != null && tran.Contact.Products != null)
					{
						foreach (var cp in tran.Contact.Products)
						{
							// The contact's product prices are keyed by product Guid; a later
							// entry for the same product overwrites an earlier one.
							products2[cp.ProductGuid] = cp;
						}
					}
					// One total per product and contact-product pair; for example, two lines of
					// one product with quantities 5 and 3 and crate sizes 10 and 12 give Quantity
					// 8 and CrateSize 12.
					tran.Totals.AddRange(tran.Details.GroupBy(det => (det.ProductGuid, det.ContactProductGuid)).Select(grp => CreateStockTransactionTotal(grp, products2)));
				}

			}

			return new LoadStockTransactionResponse() { Transaction = tran };
		}

		/// <summary>
		/// Sums quantities and crate quantities, counting null as 0, and takes the largest crate
		/// size; name, code, unit weight and Guids come from the group's first line, and grade
		/// prices come from the contact's product or are 0.
		/// </summary>
		StockTransactionTotalData CreateStockTransactionTotal(IGrouping<(Guid ProductGuid, Guid? ContactProductGuid),StockTransactionDetailData> grp, IDictionary<Guid, ContactProductData> products)
		{
			products.TryGetValue(grp.Key.ProductGuid, out ContactProductData cp);
			var total = new StockTransactionTotalData()
			{
				Quantity = grp.Sum(g => g.Quantity),
				CrateQuantity = grp.Sum(g => g.CrateQuantity.GetValueOrDefault()),
				CrateSize = grp.Max(g => g.CrateSize.GetValueOrDefault(0)),
				ProductGuid = grp.Key.ProductGuid,
				ContactProductGuid = grp.Key.ContactProductGuid,
				ProductName = grp.First().ProductName,
				ProductCode = grp.First().ProductCode,
				UnitWeight = grp.First().UnitWeight.GetValueOrDefault(),
				ProductAuditGuid = grp.First().ProductAuditGuid,
				StockTransactionGuid = grp.First().StockTransactionGuid,
				Grade1Price = cp != null ? cp.Value.GetValueOrDefault() : 0,
				Grade2Price = cp != null ? cp.Grade2Value.GetValueOrDefault() : 0,
				Grade3Price = cp != null ? cp.Grade3Value.GetValueOrDefault() : 0,
			};
			// Called after the initializer so that it acts on the fully populated total.
			total.ResetGradingChanged();
			return total;
		}
	}

}
