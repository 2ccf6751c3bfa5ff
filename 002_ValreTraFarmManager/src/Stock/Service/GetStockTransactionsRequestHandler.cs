/*
 * Loads stock transactions in a date range with their details and totals, then names and prices
 * them from product and contact data. Contacts and products are read into lookups first.
 * Transactions are then queried and registered by Guid, and detail and total rows queried with the
 * same filter are attached to them by the load callbacks. Finally each detail without a matching
 * total is folded into a derived total, and a transaction with no stored value gets one computed
 * from its details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTransactionsRequestHandler : DatabaseRequestHandler<GetStockTransactionsRequest, GetStockTransactionsResponse>
    {
        public GetStockTransactionsRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetStockTransactionsResponse Handle(GetStockTransactionsRequest request)
        {
            var contacts = Execute<GetContactsRequest, GetContactsResponse>(new GetContactsRequest(null, true, false)).Contacts.ToDictionary(c => c.Guid);

            // ActiveOnly is off so rows that refer to inactive products still resolve; the
            // callbacks drop rows whose product is absent.
            var products = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest { ActiveOnly = false }).Products.ToDictionary(p => p.Guid);

            var txnLookup = new Dictionary<Guid, StockTransactionData>();
            var totals = new Dictionary<Guid, Dictionary<Guid, StockTransactionTotalData>>();

            // The optional filters append positional placeholders in the same order as their
            // arguments below; reordering either side would bind values to the wrong columns.
            var where = request.Direction.HasValue ? " AND STN_DIRECTION=?" : string.Empty;
            where += request.ContactGuid.HasValue ? " AND STN_CON_GUID=?" : string.Empty;

            var args = new List<object>();
            args.Add(request.FromDate.Date);
            args.Add(request.ToDate.Date);
            if (request.Direction.HasValue)
                args.Add(request.Direction.Value);
            if (request.ContactGuid.HasValue)
                args.Add(request.ContactGuid.Value);

            // The callback registers each transaction so the detail and total callbacks can find
            // it, and attaches the contact when one is known.
            var transactions = Database.Query<StockTransactionData>("SELECT StockTransaction.* FROM StockTransaction WHERE STN_DATE >=? AND STN_DATE <=? " + where + " ORDER BY STN_DATE ASC", t =>
            {
                txnLookup[t.Guid] = t;
                if (contacts.TryGetValue(t.ContactGuid.GetValueOrDefault(Guid.Empty), out ContactData contact))
                    t.Contact = contact;

                totals[t.Guid] = new Dictionary<Guid, StockTransactionTotalData>();
            }, args.ToArray());

            // Both queries reuse the same filter and arguments, so they select only rows of the
            // transactions loaded above. Return values are ignored because the callbacks attach
            // the rows.
            Database.Query<StockTransactionDetailData>("SELECT StockTransactionDetail.* FROM StockTransactionDetail inner join StockTransaction on STN_GUID=STD_STN_GUID WHERE STN_DATE >=? AND STN_DATE <=? " + where,
                                                       StockTransactionDetailLoaded(products, txnLookup), args.ToArray());

            Database.Query<StockTransactionTotalData>("SELECT StockTransactionTotal.* FROM StockTransactionTotal inner join StockTransaction on STN_GUID=STT_STN_GUID WHERE STN_DATE >=? AND STN_DATE <=? " + where,
                                                       StockTransactionTotalLoaded(products, txnLookup, totals), args.ToArray());

            foreach (var txn in transactions)
            {
                // Keyed by product and contact product; where several stored totals share a key,
                // only the first one is matched against details.
                var totalLookup = txn.Totals.ToLookup(ttl => Tuple.Create(ttl.ProductGuid, ttl.ContactProductGuid)).ToDictionary(l => l.Key, v => v.First());

                var txnValue = 0.0m;
                // A stored non-zero value is kept; only a missing or zero value is recomputed from
                // the details.
                var setMainTotal = txn.Value.GetValueOrDefault(0) == 0;
                foreach (var detail in txn.Details)
                {
                    var key = new Tuple<Guid, Guid?>(detail.ProductGuid, detail.ContactProductGuid);

                    //This detail is not loaded into a stockTransactionTotal, so load it in
                    if (!totalLookup.TryGetValue(key, out StockTransactionTotalData total))
                    {
                        // The new total has an empty Guid. The products indexer cannot miss,
                        // because the detail callback only attaches details whose product was
                        // found, and the int cast turns a quantity of 2.7 into 2.
                        total = new StockTransactionTotalData();
                        txn.Totals.Add(total);
                        totalLookup[key] = total;

                        total.ProductGuid = detail.ProductGuid;
                        total.ProductAuditGuid = detail.ProductAuditGuid;
                        total.ProductName = detail.ProductName;
                        total.ProductCategory = products[detail.ProductGuid].Category;
                        total.Quantity = (decimal)(int)detail.Quantity;
                        total.UnitValue = detail.UnitValue.GetValueOrDefault();
                        total.UnitWeight = detail.UnitWeight.GetValueOrDefault();
                        total.CrateQuantity = detail.CrateQuantity.GetValueOrDefault();
                        total.CrateSize = detail.CrateSize.GetValueOrDefault();
                        total.Weight = total.Quantity * total.UnitWeight;
                        total.ContactProductGuid = detail.ContactProductGuid;
                    }
                    else if (total.Guid == Guid.Empty)
                    {
                        //This detail is already loaded into the totals so just update the calc from the detail.
                        total.Quantity = total.Quantity + (decimal)(int)detail.Quantity;
                        // Only totals created in this loop (empty Guid) accumulate, and stored
                        // totals keep their figures. Example: details of 3 and 4 units at unit
                        // weight 2 give a derived total of 7 units and weight 14.
                        total.CrateQuantity = total.CrateQuantity + detail.CrateQuantity.GetValueOrDefault(0);
                        total.Weight = total.Quantity * total.UnitWeight;
                    }
                    if (setMainTotal)
                    {
                        // Uses the untruncated quantity, so 3 units at 1.50 plus 4 at 1.50 give
                        // 10.50.
                        txnValue = txnValue + (detail.Quantity * detail.UnitValue.GetValueOrDefault(0));
                    }

                }
                if (setMainTotal)
                    txn.Value = txnValue;

            }

            var productList = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest()).Products;

            return new GetStockTransactionsResponse(transactions, productList);
        }

        /// <summary>
        /// Returns the callback that completes each loaded total and attaches it to its
        /// transaction, skipping rows whose transaction or product is unknown. A zero unit weight
        /// falls back to the product weight before weight is set to quantity times unit weight.
        /// </summary>
        private Action<StockTransactionTotalData> StockTransactionTotalLoaded(Dictionary<Guid, ProductData> products, Dictionary<Guid, StockTransactionData> txns, Dictionary<Guid, Dictionary<Guid, StockTransactionTotalData>> totals)
        {
            return (StockTransactionTotalData t) =>
            {
                if (!txns.TryGetValue(t.StockTransactionGuid, out StockTransactionData txn))
                    return;

                if (!products.TryGetValue(t.ProductGuid, out ProductData product))
                    return;

                t.ProductName = product.Name;
                t.ProductCategory = product.Category;

                if (t.UnitWeight == 0)
                    t.UnitWeight = product.Weight;
                t.Weight = t.Quantity * t.UnitWeight;
                // A zero unit value is priced from the contact: first the contact product matching
                // ContactProductGuid, else the first one for the same product. Grade prices are
                // filled only where they are still zero, and there is no fallback to the product
                // price.
                if (t.UnitValue == 0 && txn.Contact != null)
                {
                    var price = txn.Contact.Products.FirstOrDefault(cp => cp.Guid == t.ContactProductGuid) ?? txn.Contact.Products.FirstOrDefault(cp => cp.ProductGuid == t.ProductGuid);
                    if (price != null)
                    {
                        t.UnitValue = price.Value.GetValueOrDefault();

                        if (t.Grade1Price == 0)
                            t.Grade1Price = price.Value.GetValueOrDefault();
                        if (t.Grade2Price == 0)
                            t.Grade2Price = price.Grade2Value.GetValueOrDefault();
                        if (t.Grade3Price == 0)
                            t.Grade3Price = price.Grade3Value.GetValueOrDefault();
                    }
                }

                txn.Totals.Add(t);
            };
        }

        /// <summary>
        /// Returns the callback that names, weighs and prices each loaded detail and attaches it to
        /// its transaction, skipping rows whose transaction or product is unknown.
        /// </summary>
        private static Action<StockTransactionDetailData> StockTransactionDetailLoaded(Dictionary<Guid, ProductData> products, Dictionary<Guid, StockTransactionData> txns)
        {
            return (StockTransactionDetailData d) =>
            {
                if (!txns.TryGetValue(d.StockTransactionGuid, out StockTransactionData txn))
                    return;

                if (!products.TryGetValue(d.ProductGuid, out ProductData product))
                    return;

                d.ProductName = product.Name;
                d.ProductCategory = product.Category;
                if (d.UnitWeight.GetValueOrDefault(0) == 0)
                    d.UnitWeight = product.Weight;
                if (d.UnitValue.GetValueOrDefault(0) == 0 && txn.Contact != null)
                {
                    var price = txn.Contact.Products.FirstOrDefault(cp => cp.Guid == d.ContactProductGuid) ?? txn.Contact.Products.FirstOrDefault(cp => cp.ProductGuid == d.ProductGuid);
                    if (price != null)
                    {
                        d.UnitValue = price.Value;
                    }
                }

                // Falls back to the product price when neither the row nor the contact gave a
                // non-zero value.
                if (d.UnitValue.GetValueOrDefault(0) == 0)
                    d.UnitValue = product.Price;

                txn.Details.Add(d);
            };
        }
    }
}
