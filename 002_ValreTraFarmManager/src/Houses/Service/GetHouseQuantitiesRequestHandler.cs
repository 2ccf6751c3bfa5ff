/*
 * Summarizes picked quantities per house over a date range. One query sums HouseTotal weight per
 * house, ordered by house name; a second sums detail quantities per house, product and audited
 * weight, price and currency. Each house's product rows are then merged into one entry per
 * product, priced rows are added to per-currency totals, each product gets its share of the house
 * weight, and the list is sorted by product order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Houses.Entities;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHouseQuantitiesRequestHandler : DatabaseRequestHandler<GetHouseQuantitiesRequest, GetHouseQuantitiesResponse>
    {
        public GetHouseQuantitiesRequestHandler(IDatabase database)
            : base(database)
        {
            this.ReadOnly = true;
        }

        /// <summary>
        /// Grouping by audited weight, price and currency lets one product return several rows for
        /// a house; the handler merges them by ProductGuid.
        /// </summary>
        private const string products = "SELECT HTL_HSE_GUID HouseGuid, PRD_GUID ProductGuid, PRD_NAME ProductName, PRA_WEIGHT ProductWeight, PRD_ORDER ProductOrder, PRD_CATEGORY ProductCategory, PRD_SUB_CATEGORY ProductSubCategory, PRA_PRICE ProductPrice, PRA_PRICE_CURRENCY ProductPriceCurrency, SUM(HTD_QUANTITY) Quantity   " +
            "FROM HouseTotalDetail  " +
            "inner join ProductAudit on PRA_GUID = HTD_PRA_GUID  " +
            "inner join Product on PRD_GUID = HTD_PRD_GUID  " +
            "inner join HouseTotal on htl_guid=htd_htl_guid   " +
            "WHERE HTL_DATE>=? AND HTL_DATE<=?  " +
            "GROUP BY HTL_HSE_GUID,  " +
            "PRD_GUID, PRD_NAME, PRA_WEIGHT, PRD_ORDER, PRD_CATEGORY, PRD_SUB_CATEGORY, PRA_PRICE, PRA_PRICE_CURRENCY  " +
            "ORDER BY HTL_HSE_GUID, PRD_ORDER";

        public override GetHouseQuantitiesResponse Handle(GetHouseQuantitiesRequest request)
        {
            // Both dates are cut to their date part and included. The inner join to House drops
            // totals whose house row is missing.
            List<HouseTotal> houseTotals = Database.Query<HouseTotal>(@"SELECT HTL_HSE_GUID HouseGuid, HSE_NAME HouseName, SUM(HTL_WEIGHT) Weight FROM HouseTotal inner join House on HSE_GUID = HTL_HSE_GUID WHERE HTL_DATE>=? AND HTL_DATE <=? GROUP BY HTL_HSE_GUID, HSE_NAME ORDER BY HSE_NAME",
                new object[] { request.FromDate.Date, request.ToDate.Date });

            var htlProducts = Database.Query<HouseProductTotal>(products, new object[] { request.FromDate.Date, request.ToDate.Date });

            var htlprod = htlProducts.ToLookup(htp => htp.HouseGuid);

            foreach (var total in houseTotals)
            {
                var guid = total.HouseGuid;

                // Houses with weight but no detail rows skip this block and keep their Products
                // unchanged.
                if (htlprod.Contains(guid))
                {
                    var productList = htlprod[guid].ToList();
                    var ht2p = new Dictionary<Guid, HouseProductTotal>();

                    foreach (var prod in productList)
                    {
                        // A blank category becomes the localized no-category text before the row
                        // is merged, so a new entry takes that text.
                        if (string.IsNullOrWhiteSpace(prod.ProductCategory))
                        {
                            prod.ProductCategory = Locale.Current.GetText("PRODUCT_NO_CATEGORY");
                        }

                        // Only positive prices count, and a null currency falls back to
                        // FarmConfiguration.Currency. Example: 10 units at price 2.50 and weight
                        // 0.5 add 25.00 and 5.0.
                        if (prod.ProductPrice > 0)
                        {
                            total.AddPrice(prod.ProductPriceCurrency ?? FarmConfiguration.Currency, prod.Quantity * prod.ProductPrice, prod.Quantity * prod.ProductWeight);
                        }

                        HouseProductTotal item;

                        // The first row for a product sets its descriptive fields, ProductWeight
                        // included, and later rows only add to it. Example: 10 units at weight
                        // 0.5, then 4 at 0.6, give quantity 14 and weight 7.4.
                        if (!ht2p.TryGetValue(prod.ProductGuid, out item))
                        {
                            item = new HouseProductTotal();

                            item.ProductGuid = prod.ProductGuid;
                            item.ProductName = prod.ProductName;
                            item.ProductWeight = prod.ProductWeight;
                            item.ProductOrder = prod.ProductOrder;
                            item.ProductCategory = prod.ProductCategory;
                            item.ProductSubCategory = prod.ProductSubCategory;

                            total.Products.Add(item);
                            ht2p[prod.ProductGuid] = item;
                        }

                        item.Quantity += prod.Quantity;
                        item.Weight += prod.ProductWeight * prod.Quantity;
                    }

                    // Shares are taken against the summed HTL_WEIGHT, not against the sum of
                    // product weights.
                    var totalWeight = total.Weight;

                    foreach (var prod in total.Products)
                    {
                        prod.SetPercentage(totalWeight);
                    }

                    total.Products.Sort((a, b) => { return a.ProductOrder.CompareTo(b.ProductOrder); });
                }
            }

            return new GetHouseQuantitiesResponse { Houses = houseTotals };
        }
    }
}
