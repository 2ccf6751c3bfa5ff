/*
 * Produces a flat per-product report of stock transactions: it fetches transactions for the range
 * and direction through GetStockTransactionsRequest, then turns each one into one row per product.
 * A transaction that has totals is reported from its totals; otherwise its details are grouped by
 * product. Each row copies the transaction's date, currency and customer, so one transaction with
 * three products yields three rows.
 */
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTransactionQueryRequestHandler : DatabaseRequestHandler<GetStockTransactionQueryRequest, GetStockTransactionQueryResponse>
    {
        public GetStockTransactionQueryRequestHandler(IDatabase database) : base(database)
        {
        }

        public override GetStockTransactionQueryResponse Handle(GetStockTransactionQueryRequest request)
        {
            var stockInResponse = this.Execute<GetStockTransactionsRequest, GetStockTransactionsResponse>(new GetStockTransactionsRequest(request.FromDate, request.ToDate, request.Direction));

            var details = new List<StockTransactionQueryDetail>();
            foreach (var txn in stockInResponse.Transactions)
            {
                // Totals take precedence, so one transaction is never counted from both its totals
                // and its details.
                if (txn.Totals != null && txn.Totals.Count > 0)
                    details.AddRange(Translate(txn.Totals, txn));
                else
                    details.AddRange(Translate(txn.Details, txn));
            }

            return new GetStockTransactionQueryResponse { Details = details };
        }

        /// <summary>
        /// Groups details by product and sums them. Quantities of 2.5 and 1.2 sum to 3.7, which the
        /// int cast truncates to 3, while weight keeps the full sum. Name and category come from
        /// the first detail in each group.
        /// </summary>
        private IEnumerable<StockTransactionQueryDetail> Translate(List<StockTransactionDetailData> details, StockTransactionData txn)
        {
            var productLookup = details.GroupBy(d=> d.ProductGuid);
            foreach (var grp in productLookup)
            {
                var jobDetail = new StockTransactionQueryDetail();
                // A transaction without a contact gives Guid.Empty and a null customer name.
                jobDetail.CustomerGuid = txn.ContactGuid.GetValueOrDefault();
                jobDetail.Customer = txn.Contact != null ? txn.Contact.Name : null;
                jobDetail.Currency = txn.Currency;
                jobDetail.Date = txn.Date;
                jobDetail.ProductGuid = grp.Key;
                jobDetail.Quantity = (int)grp.Sum(d => d.Quantity);
                jobDetail.Weight = grp.Sum(d => d.Weight);

                var txnDetail = grp.First();
                jobDetail.Category = txnDetail.ProductCategory;
                jobDetail.Product = txnDetail.ProductName;
                yield return jobDetail;
            }
        }

        /// <summary>
        /// Emits one row per total as stored, with the quantity truncated to an int.
        /// </summary>
        private IEnumerable<StockTransactionQueryDetail> Translate(List<StockTransactionTotalData> totals, StockTransactionData txn)
        {
            foreach (var total in totals)
            {
                var jobDetail = new StockTransactionQueryDetail();
                jobDetail.CustomerGuid = txn.ContactGuid.GetValueOrDefault();
                jobDetail.Customer = txn.Contact != null ? txn.Contact.Name : null;
                jobDetail.Currency = txn.Currency;
                jobDetail.Date = txn.Date;
                jobDetail.ProductGuid = total.ProductGuid;
                jobDetail.Quantity = (int)total.Quantity;
                jobDetail.Product = total.ProductName;
                jobDetail.Weight = total.Weight;
                jobDetail.Category = total.ProductCategory;
                yield return jobDetail;
            }
        }
    }
}
