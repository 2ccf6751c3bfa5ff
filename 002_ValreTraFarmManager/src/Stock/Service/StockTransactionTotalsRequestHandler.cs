/*
 * Builds receipt or dispatch totals for a date range, grouped by contact, plus a grand total over
 * all contacts. It fetches transactions and products through GetStockTransactionsRequest. For each
 * transaction with a contact, it adds weight and value to that contact's total, adds detail
 * quantities to per-product totals in both the contact total and the grand total, and appends a
 * dynamic display row. Only after every transaction is added does Process derive product weights,
 * grade percentages and category totals, because these depend on each total's final weight.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Service
{
    public class StockTransactionTotalsRequestHandler : DatabaseRequestHandler<StockTransactionTotalsRequest, StockTransactionTotalsResponse>
    {
        public StockTransactionTotalsRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override StockTransactionTotalsResponse Handle(StockTransactionTotalsRequest request)
        {
            var fromDate = request.FromDate;
            var toDate = request.ToDate;
            // Receipts selects In and anything else selects Out, so the direction passed on is
            // never null even though its type allows it.
            StockTransactionDirection? direction = request.Receipts ? StockTransactionDirection.In : StockTransactionDirection.Out;
            var transResponse = Execute<GetStockTransactionsRequest, GetStockTransactionsResponse>(new GetStockTransactionsRequest(fromDate, toDate, direction, null));
            var transactions = transResponse.Transactions;
            // Products are indexed by Guid for GetTotalProductTotal. ToDictionary throws if the
            // same Guid appears twice.
            var products = transResponse.Products.ToDictionary(p => p.Guid);

            var list = new List<StockTransactionTotal>();
            // Holds one entry per contact Guid, so repeated transactions for a contact fold into a
            // single total. The list keeps contacts in the order they first appear.
            var customerTotalLookup = new Dictionary<Guid, Tuple<StockTransactionTotal, Dictionary<Guid, ProductTotal>>>();
            var totalCustomer = new StockTransactionTotal();
            foreach (var transaction in transactions)
            {
                // Transactions without a contact are left out of both the contact totals and the
                // grand total.
                if (transaction.ContactGuid != null)
                {
                    var customerTotalTuple = GetCustomerTotal(customerTotalLookup, transaction, list);
                    // One display row per transaction. Each detail later writes its quantity under
                    // the product's Guid string, so a product listed twice in one transaction
                    // keeps only the last quantity. Process fills in products the row lacks with
                    // an empty string.
                    dynamic td = new ExpandoObject();
                    td.Name = transaction.Contact != null ? transaction.Contact.Name : string.Empty;
                    td.Reference = transaction.Reference;
                    td.Invoice = transaction.Invoice;
                    td.Date = transaction.Date;
                    td.Weight = transaction.Weight;
                    td.Guid = transaction.Guid;

                    customerTotalTuple.Item1.Weight += transaction.Weight;
                    // A missing value counts as zero. The grand total below accumulates only
                    // weight, not value.
                    customerTotalTuple.Item1.Value += transaction.Value.GetValueOrDefault();
                    customerTotalTuple.Item1.Transactions.Add(transaction);
                    customerTotalTuple.Item1.Display.Add(td);

                    totalCustomer.Weight += transaction.Weight;

                    var hasCrates = false;
                    foreach (var detail in transaction.Details)
                    {
                        // Product lines are matched on product, unit price and crate size. The
                        // same product sold at 1.20 and at 1.50 therefore gives two separate
                        // lines.
                        var pt = GetTotalProductTotal(totalCustomer, detail, products);
                        pt.Quantity += detail.Quantity;
                        pt.CrateQuantity += detail.CrateQuantity ?? 0;

                        var ptc = GetTotalProductTotal(customerTotalTuple.Item1, detail, products);
                        ptc.Quantity += (decimal)detail.Quantity;
                        ptc.CrateQuantity += detail.CrateQuantity ?? 0;

                        ((IDictionary<string, object>)td)[detail.ProductGuid.ToString()] = detail.Quantity;

                        if (!hasCrates && detail.CrateQuantity > 0)
                        {
                            hasCrates = true;
                        }
                    }

                    // These flags only ever go from false to true. Each ends up set when any of
                    // the contact's transactions has a non-blank reference, invoice or note.
                    if (!customerTotalTuple.Item1.HasReference && !string.IsNullOrWhiteSpace(transaction.Reference))
                    {
                        customerTotalTuple.Item1.HasReference = true;
                    }

                    if (!customerTotalTuple.Item1.HasInvoices && !string.IsNullOrWhiteSpace(transaction.Invoice))
                    {
                        customerTotalTuple.Item1.HasInvoices = true;
                    }

                    if (!customerTotalTuple.Item1.HasNotes && !string.IsNullOrWhiteSpace(transaction.Notes))
                    {
                        customerTotalTuple.Item1.HasNotes = true;
                    }

                    // This stays set once any of the contact's transactions has crates.
                    customerTotalTuple.Item1.HasCrates = customerTotalTuple.Item1.HasCrates || hasCrates;

                    td.IsGraded = "No";
                }
            }

            // Processing runs after the loop because the percentages divide by each total's final
            // weight.
            foreach (var st in list)
            {
                Process(st);
            }

            Process(totalCustomer);

            return new StockTransactionTotalsResponse
            {
                ContactTotals = list,
                Total = totalCustomer
            };
        }

        /// <summary>
        /// Returns the contact's total, creating it the first time the contact is seen and
        /// appending it to customerTotals. ContactGuid.Value is only reached after the caller's
        /// null check.
        /// </summary>
        private static Tuple<StockTransactionTotal, Dictionary<Guid, ProductTotal>> GetCustomerTotal(Dictionary<Guid, Tuple<StockTransactionTotal, Dictionary<Guid, ProductTotal>>> customerTotalLookup, StockTransactionData stockTransactionData, List<StockTransactionTotal> customerTotals)
        {
            Tuple<StockTransactionTotal, Dictionary<Guid, ProductTotal>> customerTotalTuple;

            if (!customerTotalLookup.TryGetValue(stockTransactionData.ContactGuid.Value, out customerTotalTuple))
            {
                customerTotalTuple = new Tuple<StockTransactionTotal, Dictionary<Guid, ProductTotal>>(new StockTransactionTotal { Contact = stockTransactionData.Contact }, new Dictionary<Guid, ProductTotal>());
                customerTotals.Add(customerTotalTuple.Item1);
                customerTotalLookup[stockTransactionData.ContactGuid.Value] = customerTotalTuple;
            }

            return customerTotalTuple;
        }

        /// <summary>
        /// Finishes one total. For each product, weight comes from CalculateWeight, and each
        /// grade's weight is its quantity times the product's unit weight. Grade percentages are
        /// then shares of the product's weight. The Has flags and IsGraded turn on when any product
        /// has a positive quantity in that grade.
        /// </summary>
        private static void Process(StockTransactionTotal st)
        {
            foreach (var pt in st.ProductTotals)
            {
                pt.Weight = pt.CalculateWeight();
                pt.SetPercentage(st.Weight);

                pt.Grade1Weight = pt.Grade1Quantity * pt.ProductWeight;
                pt.Grade2Weight = pt.Grade2Quantity * pt.ProductWeight;
                pt.GradeRejectWeight = pt.GradeRejectQuantity * pt.ProductWeight;

                // Multiplier for the percentages; a zero weight gives 0 instead of dividing by
                // zero. Example: a weight of 50 and a Grade1Weight of 40 give 100 / 50 = 2, so
                // Grade1Percentage is 80.
                var ptpc = pt.Weight > 0 ? 100 / pt.Weight : 0;

                pt.Grade1Percentage = pt.Grade1Weight * ptpc;
                pt.Grade2Percentage = pt.Grade2Weight * ptpc;
                pt.GradeRejectPercentage = pt.GradeRejectWeight * ptpc;

                // Every display row gets a key for every product in the total, empty when that
                // transaction lacked the product, so the rows line up as columns.
                foreach (var d in st.Display.Cast<IDictionary<string, object>>())
                {
                    if (!d.ContainsKey(pt.ProductGuid.ToString()))
                    {
                        d[pt.ProductGuid.ToString()] = string.Empty;
                    }
                }

                if (!st.HasGrade1 && pt.Grade1Quantity > 0)
                {
                    st.HasGrade1 = true;
                    st.IsGraded = true;
                }

                if (!st.HasGrade2 && pt.Grade2Quantity > 0)
                {
                    st.HasGrade2 = true;
                    st.IsGraded = true;
                }

                if (!st.HasGradeReject && pt.GradeRejectQuantity > 0)
                {
                    st.HasGradeReject = true;
                    st.IsGraded = true;
                }
            }

            // Products with a blank category are left out. Each category sums the weights already
            // computed for its products, so this step must follow the loop above.
            st.CategoryTotals = st.ProductTotals
                .Where(p => !string.IsNullOrWhiteSpace(p.ProductCategory))
                .GroupBy(p => p.ProductCategory)
                .Select(g => new ProductTotal
                {
                    ProductCategory = g.Key,
                    Weight = g.Sum(gr => gr.Weight),
                    Grade1Weight = g.Sum(gr => gr.Grade1Weight),
                    Grade2Weight = g.Sum(gr => gr.Grade2Weight),
                    GradeRejectWeight = g.Sum(gr => gr.GradeRejectWeight)
                })
                .ToList();

            foreach (var ct in st.CategoryTotals)
            {
                ct.SetPercentage(st.Weight);

                var ctpc = ct.Weight > 0 ? 100 / ct.Weight : 0;

                ct.Grade1Percentage = ct.Grade1Weight * ctpc;
                ct.Grade2Percentage = ct.Grade2Weight * ctpc;
                ct.GradeRejectPercentage = ct.GradeRejectWeight * ctpc;
            }

            // Categories sort case-insensitively by name and products sort by ProductOrder, once
            // all figures are built.
            st.CategoryTotals.Sort((l, r) => string.Compare(l.ProductCategory, r.ProductCategory, StringComparison.OrdinalIgnoreCase));
            st.ProductTotals.Sort((l, r) => l.ProductOrder.CompareTo(r.ProductOrder));
        }

        /// <summary>
        /// Finds or creates the line for a detail's product, price and crate size. When a new line
        /// is needed, a product missing from products throws KeyNotFoundException.
        /// </summary>
        private static ProductTotal GetTotalProductTotal(StockTransactionTotal total, StockTransactionDetailData det, Dictionary<Guid, ProductData> products)
        {
            // A null unit value counts as zero, matching the price that new totals store.
            var pt = total.ProductTotals.FirstOrDefault(t => t.ProductGuid == det.ProductGuid && t.ProductPrice == det.UnitValue.GetValueOrDefault() && t.CrateSize == det.CrateSize.GetValueOrDefault(1));

            if (pt == null)
            {
                var product = products[det.ProductGuid];
                pt = new ProductTotal
                {
                    ProductGuid = product.Guid,
                    ProductName = product.Name,
                    ProductWeight = product.Weight,
                    ProductOrder = product.Order,
                    ProductCategory = product.Category,
                    ProductPrice = det.UnitValue.GetValueOrDefault(),
                    CrateSize = det.CrateSize.GetValueOrDefault(1),
                    ContactProductGuid = det.ContactProductGuid
                };

                total.ProductTotals.Add(pt);
                // Lookup is keyed by product alone. When a product has several price or crate-size
                // lines, it points at the most recently created one.
                total.Lookup[det.ProductGuid] = pt;
            }

            return pt;
        }
    }
}
