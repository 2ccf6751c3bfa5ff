/*
 * Re-prices a contact's stock transactions from a given date up to today so they match the
 * contact's current product prices. Handle loads the contact, indexes its products by guid,
 * fetches the matching transactions and passes each one to UpdateProductPrice. That method
 * rewrites stale unit prices on details and, when present, on totals, then recomputes the
 * transaction value. Only transactions reported as modified are written back through an update
 * request, so unchanged ones cause no writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class BackdateContactProductPriceRequestHandler :
        DatabaseRequestHandler<BackdateContactProductPriceRequest, BackdateContactProductPriceResponse>
    {
        public BackdateContactProductPriceRequestHandler(IDatabase database)
            : base(database)
        {
            // ReadOnly is cleared because Handle issues update requests.
            ReadOnly = false;
        }

        public override BackdateContactProductPriceResponse Handle(BackdateContactProductPriceRequest request)
        {
            // Create lookup
            var contact = Execute<LoadContactRequest, LoadContactResponse>(new LoadContactRequest(request.ContactGuid)).Contact;
            // ToDictionary throws if two of the contact's products share a guid; the dictionary
            // lets each detail find its price in one step.
            var productsLookup = contact.Products.ToDictionary(p => p.Guid);

            var fromDate = request.FromDate;
            var today = DateTime.Now;
            // The range ends at today's date with no time part, and fromDate is taken unchanged
            // from the request.
            var toDate = today.Date;
            var transactions = Execute<GetStockTransactionsRequest, GetStockTransactionsResponse>(new GetStockTransactionsRequest(fromDate, toDate, null, request.ContactGuid));

            foreach (var transaction in transactions.Transactions)
            {
                var modified = UpdateProductPrice(transaction, productsLookup);
                if (modified)
                {
                    // The transaction's details and totals were already changed in place; empty
                    // detail and total lists and a null are passed beside it.
                    Execute<UpdateStockTransactionRequest, UpdateStockTransactionResponse>(
                        new UpdateStockTransactionRequest(transaction, new List<StockTransactionDetailData>(), new List<StockTransactionTotalData>(), null));
                }
            }

            return new BackdateContactProductPriceResponse();
        }

        private bool UpdateProductPrice(StockTransactionData transaction, IDictionary<Guid, ContactProductData> productsLookup)
        {
            // Details and totals both set this one flag, so a detail change alone still marks the
            // transaction for saving even when totals exist.
            bool modified = false;

            foreach (var detail in transaction.Details)
            {
                // Details without a contact product are left as they are.
                if (!detail.ContactProductGuid.HasValue)
                    continue;
                var contactProductGuid = detail.ContactProductGuid.Value;
                ContactProductData contactProduct;
                if (productsLookup.TryGetValue(contactProductGuid, out contactProduct) && IsProductPriceDifferent(contactProduct, detail))
                {
                    // A missing contact price is written as 0.
                    detail.UnitValue = contactProduct.Value ?? 0;
                    modified = true;
                }
            }

            // Tally stuff
            if (transaction.Totals == null || transaction.Totals.Count == 0)
            {
                // With no totals, the transaction value is the sum of the detail values,
                // recomputed only when a detail changed.
                if (modified)
                    transaction.Value = transaction.Details.Sum(d => d.Value);
                return modified;
            }

            // When totals exist, all three prices of a total are copied together if any one
            // differs, and the value is then rebuilt from the totals alone.
            foreach (var total in transaction.Totals)
            {
                // The lookup is keyed by contact product, as for the details above.
                var productGuid = total.ContactProductGuid.GetValueOrDefault();
                ContactProductData contactProduct;
                if (productsLookup.TryGetValue(productGuid, out contactProduct) && IsProductPriceDifferent(contactProduct, total))
                {
                    total.UnitValue = contactProduct.Value ?? 0;
                    total.Grade2Price = contactProduct.Grade2Value ?? 0;
                    total.Grade3Price = contactProduct.Grade3Value ?? 0;
                    modified = true;
                }
            }

            if (modified)
                transaction.Value = transaction.Totals.Sum(d => d.GetGradeValue());

            return modified;
        }

        private static bool IsProductPriceDifferent(ContactProductData contactProduct, StockTransactionDetailData detail)
        {
            // Details carry a single unit price, so only Value is compared.
            return !(contactProduct.Value == detail.UnitValue);
        }

        private static bool IsProductPriceDifferent(ContactProductData contactProduct, StockTransactionTotalData total)
        {
            // A total is stale if any of its three prices differs from the contact product's.
            return !(contactProduct.Value == total.UnitValue && contactProduct.Grade2Value == total.Grade2Price &&
                     contactProduct.Grade3Value == total.Grade3Price);
        }
    }
}
