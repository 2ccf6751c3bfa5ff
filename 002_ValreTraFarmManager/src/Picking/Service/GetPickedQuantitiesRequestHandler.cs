/*
 * Builds a JSON document for printing one day's picked quantities by house, picker and product.
 * Handle runs an aggregate SQL query for the request date and passes the rows to BuildPrinterData.
 * BuildPrinterData walks the houses returned by GetHousesRequest and calls BuildHouse for each
 * one. BuildHouse writes a house block and adds each product's picker and collector quantities
 * into two dictionaries shared across all houses. A final "Total" block is then built from those
 * dictionaries. In crates view, quantities of crate-packed products are formatted by
 * GetCrateToken, and the JSON text is returned in the response's Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using System.Data;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Data;
using Newtonsoft.Json.Linq;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Shell;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedQuantitiesRequestHandler : DatabaseRequestHandler<GetPickedQuantitiesRequest, GetPickedQuantitiesResponse>
    {
        /// <summary>
        /// Sums PRE_QUANTITY per house, picker and product for the single date bound to the one
        /// parameter. The inner joins drop picking records whose house, picker or product row is
        /// absent. PRD_ORDER is in the GROUP BY so rows can be ordered by house name, then product
        /// order, then picker sticker.
        /// </summary>
        private const string query =
            "SELECT House.HSE_GUID as HouseGuid, House.HSE_NAME as HouseName, Picker.PKR_GUID as PickerGuid, Picker.PKR_STICKER as PickerSticker, Picker.PKR_NAME as PickerName, Picker.PKR_SURNAME as PickerSurname, Product.PRD_GUID as ProductGuid, Product.PRD_NAME as ProductName, Product.PRD_CRATE_QUANTITY as ProductCrateSize, Product.PRD_HAS_CRATE as ProductHasCrate " +
            ", SUM(PickingRecord.PRE_QUANTITY) as Quantity " +
            " FROM PickingRecord " +
            " INNER JOIN House ON House.HSE_GUID = PickingRecord.PRE_HSE_GUID " +
            " INNER JOIN Picker ON Picker.PKR_GUID = PickingRecord.PRE_PKR_GUID " +
            " INNER JOIN Product ON Product.PRD_GUID = PickingRecord.PRE_PRD_GUID " +
            " WHERE PRE_DATE = ? " +
            " GROUP BY House.HSE_GUID, House.HSE_NAME, Picker.PKR_GUID, Picker.PKR_STICKER, Picker.PKR_SURNAME, Picker.PKR_NAME, Product.PRD_GUID, Product.PRD_NAME, Product.PRD_ORDER, Product.PRD_CRATE_QUANTITY, Product.PRD_HAS_CRATE " +
            " ORDER BY House.HSE_NAME, Product.PRD_ORDER, Picker.PKR_STICKER ";

        public GetPickedQuantitiesRequestHandler(IDatabase database)
            : base(database)
        {
            // Set because this handler only queries and writes nothing to the database.
            ReadOnly = true;
        }

        public override GetPickedQuantitiesResponse Handle(GetPickedQuantitiesRequest request)
        {
            // Falls back to the punnets view when the request gives no view option.
            var viewOption = request.ViewOption ?? ProductViewOptions.Punnets;
            // Only the date part of the request date is bound, and the same date is later used to
            // fetch collector totals.
            var records = Database.Query<PrintingPickedQuantity>(query, request.Date.Date);

            var data = new JObject();
            // The heading uses the long date format of the current culture.
            data.Add("date", request.Date.ToLongDateString());

            BuildPrinterData(data, records, request.Date.Date, viewOption, request.LoadValue, request.LoadCollectorTotal);

            return new GetPickedQuantitiesResponse()
            {
                Data = data.ToString()
            };
        }

        /// <summary>
        /// showValue and showCollector come from the request's LoadValue and LoadCollectorTotal
        /// flags.
        /// </summary>
        void BuildPrinterData(JObject output, List<PrintingPickedQuantity> records, DateTime date, ProductViewOption viewOption, bool showValue, bool showCollector)
        {
            var crates = viewOption == ProductViewOptions.Crates ? true : false;
            // Grouping rows by house lets BuildHouse fetch one house's rows without rescanning the
            // full result.
            var library = records.ToLookup(r => r.HouseGuid);
            var outputRecords = new JArray();
            output.Add("houses", outputRecords);
            // House blocks appear in the order this request returns the houses, not in the
            // house-name order of the SQL query.
            var houseData = Execute(new GetHousesRequest()).Houses;
            // Inactive products are included, so rows for products that are no longer active still
            // find their product data.
            var productData = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest() { ActiveOnly = false }).Products;
            // Both dictionaries are keyed by product GUID and filled by BuildHouse, which adds an
            // entry for each product that appears in any house.
            var productTotals = new Dictionary<Guid, int>();
            var productCollectorTotals = new Dictionary<Guid, int>();
            foreach (var house in houseData)
            {
                BuildHouse(library, date, house, outputRecords, productData, productTotals, productCollectorTotals, crates, showCollector);
            }

            
            // The total block has the same shape as a house block: a name, a "pickers" array of
            // column headings and a "products" array of rows.
            var total = new JObject();
            outputRecords.Add(total);
            total.Add("name", JToken.FromObject("Total"));
            var totalPickers = new JArray();
            total.Add("pickers", totalPickers);
            var totalPickerHeading = new JObject();
            totalPickerHeading.Add("number", "Total");
            totalPickers.Add(totalPickerHeading);
            // Collector columns are shown only when requested and when at least one product has a
            // positive collector total, so all-zero collector data hides them.
            var showCollectorTotal = showCollector && productCollectorTotals.Values.Any(i => i > 0);
            var totalCollectorHeading = new JObject();
            totalCollectorHeading.Add("number", " Collector Total");
            if (showCollectorTotal)
            {
                totalPickers.Add(totalCollectorHeading);
            }
            var totalDifferenceHeading = new JObject();
            totalDifferenceHeading.Add("number", " Difference");
            if (showCollectorTotal)
            {
                totalPickers.Add(totalDifferenceHeading);
            }

            if (showCollectorTotal && showValue)
            {
                var totalValueHeading = new JObject();
                totalValueHeading.Add("number", " Extra Cost");
                totalPickers.Add(totalValueHeading);
            }

            var totalProducts = new JArray();
            total.Add("products", totalProducts);

            decimal total_extra_value = 0;
            // Rows follow the order of the product list, and a product with zero from both pickers
            // and collectors gets no row.
            foreach(var product in productData)
            {
                Guid productGuid = product.Guid;
                int pickerQuantity;
                // TryGetValue leaves the quantity at 0 for a product no house recorded.
                productTotals.TryGetValue(productGuid, out pickerQuantity);
                int collectorQuantity;
                productCollectorTotals.TryGetValue(productGuid, out collectorQuantity);
                if(pickerQuantity != 0 || collectorQuantity != 0)
                {
                    var productOutput = new JObject();
                    totalProducts.Add(productOutput);
                    // In crates view the name gets a " - x" suffix with the crate size, for
                    // example "Name - x12".
                    productOutput.Add("name", crates && product.HasCrate ? $"{product.Name} - x{product.CrateQuantity}" : product.Name);
                    var productQuantities = new JArray();
                    productOutput.Add("productquantities", productQuantities);
                    var totalPickerQuantities = new JObject();
                    // A product with no crate quantity passes crate size 0, and GetCrateToken then
                    // returns the raw number.
                    totalPickerQuantities.Add("quantity", crates == true && product.HasCrate ? GetCrateToken(pickerQuantity, product.CrateQuantity.GetValueOrDefault(0)) : (JToken)pickerQuantity);
                    productQuantities.Add(totalPickerQuantities);
                    if (showCollectorTotal)
                    {
                        var totalCollectorQuantities = new JObject();
                        totalCollectorQuantities.Add("quantity", crates == true && product.HasCrate ? GetCrateToken(collectorQuantity, product.CrateQuantity.GetValueOrDefault(0)) : (JToken)collectorQuantity);
                        productQuantities.Add(totalCollectorQuantities);
                        // Collector minus picker, so a positive value means collectors recorded
                        // more than the pickers.
                        var difference = collectorQuantity - pickerQuantity;
                        var totalDifference = new JObject();
                        totalDifference.Add("quantity", crates == true && product.HasCrate ? GetCrateToken(difference, product.CrateQuantity.GetValueOrDefault(0)) : (JToken)difference);
                        productQuantities.Add(totalDifference);
                        if (showValue)
                        {
                            // Extra cost is (picker − collector) × PickingValue; for example,
                            // picker 100, collector 90 and value 0.50 give 5.00, which is added to
                            // the running total.
                            var extra_value = pickerQuantity * product.PickingValue - collectorQuantity * product.PickingValue;
                            total_extra_value = total_extra_value + extra_value;
                            var totalextra_value = new JObject();
                            totalextra_value.Add("quantity", extra_value.ToCurrencyString());
                            productQuantities.Add(totalextra_value);
                        }
                    }
                }
            }
            // Adds a closing "Total" row with three blank cells under the Total, Collector Total
            // and Difference columns, then the summed extra cost under Extra Cost.
            if (showValue && showCollectorTotal)
            {
                var totalValueHeading = new JObject();
                totalProducts.Add(totalValueHeading);
                totalValueHeading.Add("name", "Total");
                var totalpQuantities = new JArray();
                totalValueHeading.Add("productquantities", totalpQuantities);
                var totalquantity = new JObject();
                totalquantity.Add("quantity", "");
                totalpQuantities.Add(totalquantity);
                totalquantity = new JObject();
                totalquantity.Add("quantity", "");
                totalpQuantities.Add(totalquantity);
                totalquantity = new JObject();
                totalquantity.Add("quantity", "");
                totalpQuantities.Add(totalquantity);
                totalquantity = new JObject();
                totalquantity.Add("quantity", total_extra_value.ToCurrencyString());
                totalpQuantities.Add(totalquantity);
            }


        }

        /// <summary>
        /// Writes one house block and returns early, adding nothing, when the house has neither
        /// picker rows nor collector totals. The columns are one per distinct picker in sticker
        /// order, then "total", then " collector total" and " difference" when the house has
        /// collector totals. Each product row adds its picker total and collector total into the
        /// shared dictionaries.
        /// </summary>
        private void BuildHouse(ILookup<Guid, PrintingPickedQuantity> records, DateTime date, HouseData housePicking, JArray outputRecords, List<ProductData> products, Dictionary<Guid, int> productTotals, Dictionary<Guid, int> productCollectorTotals, bool crates, bool showCollectorTotal)
        {
            var house = housePicking;
            var pickersInHouse = records.Contains(housePicking.Guid) ? records[housePicking.Guid].ToList() : new List<PrintingPickedQuantity>();
            // Collector totals are fetched per house only when requested; otherwise the list stays
            // empty and collector columns never appear for the house.
            var collectorPickings = showCollectorTotal ? Execute<GetPickingHouseTotalRequest, GetPickingHouseTotalResponse>(new GetPickingHouseTotalRequest() { Date = date, HouseGuid = house.Guid}).Totals : new List<PickingHouseTotalData>();
            if (pickersInHouse.Count == 0 && collectorPickings.Count == 0)
            {
                return;
            }
            var houseOutput = new JObject();
            outputRecords.Add(houseOutput);
            houseOutput.Add("name", JToken.FromObject(house.Name));
            var pickersOutput = new JArray();
            houseOutput.Add("pickers", pickersOutput);
            // A picker has one row per product, so Distinct reduces the rows to one GUID per
            // picker while keeping the sticker order.
            var pickerGuids = pickersInHouse.OrderBy(p => p.PickerSticker).Select(p => p.PickerGuid).Distinct().ToList();
            foreach (var pkr in pickerGuids)
            {
                var pickerOutput = new JObject();
                // The sticker is taken from the picker's first row, since every row of a picker
                // carries the same sticker.
                pickerOutput.Add("number", pickersInHouse.Find(r => r.PickerGuid == pkr).PickerSticker);
                pickersOutput.Add(pickerOutput);
            }
            var pickerTotal = new JObject();
            pickerTotal.Add("number", "total");
            pickersOutput.Add(pickerTotal);
            JObject colltotal = null;
            JObject diff = null;
            // Collector columns are decided per house, and a non-null colltotal later tells the
            // product loop to write their cells.
            if (collectorPickings.Count > 0)
            {
                colltotal = new JObject();
                colltotal.Add("number", " collector total");
                pickersOutput.Add(colltotal);
                diff = new JObject();
                diff.Add("number", " difference");
                pickersOutput.Add(diff);
            }
            var productsOutput = new JArray();
            houseOutput.Add("products", productsOutput);
            foreach (var prod in products)
            {
                var prodGuid = prod.Guid;
                var items = pickersInHouse.FindAll(d => d.ProductGuid.Equals(prodGuid));
                var collectorItem = collectorPickings.FirstOrDefault(c => c.ProductGuid == prodGuid);
                if (items.Count != 0 || collectorItem != null)
                {
                    // Entries start at zero so the additions below can read them; BuildPrinterData
                    // still skips products whose two totals are both zero.
                    if (!productTotals.ContainsKey(prodGuid))
                    {
                        productTotals[prodGuid] = 0;
                    }
                    if (!productCollectorTotals.ContainsKey(prodGuid))
                    {
                        productCollectorTotals[prodGuid] = 0;
                    }
                    var productOutput = new JObject();
                    productsOutput.Add(productOutput);
                    productOutput.Add("name", crates && prod.HasCrate ? $"{prod.Name} -x{prod.CrateQuantity}" : prod.Name);
                    var productQuantities = new JArray();
                    productOutput.Add("productquantities", productQuantities);
                    var totalPickerQuantity = 0;
                    // Writes one cell per picker column, with an empty string where the picker
                    // picked none of this product, so cells stay aligned with the headings.
                    foreach (var picker in pickerGuids)
                    {
                        var quantityItem = items.FirstOrDefault(d => d.PickerGuid.Equals(picker));
                        var productQuantity = new JObject();
                        productQuantities.Add(productQuantity);
                        if (quantityItem != null)
                        {
                            // Removing the matched row shortens the list scanned for the remaining
                            // pickers.
                            items.Remove(quantityItem);
                            productQuantity.Add("quantity", crates && prod.HasCrate ? GetCrateToken(quantityItem.Quantity, prod.CrateQuantity.GetValueOrDefault(0)) : quantityItem.Quantity);
                            totalPickerQuantity += quantityItem.Quantity;
                        }
                        else
                        {
                            productQuantity.Add("quantity", string.Empty);
                        }
                    }
                    var quantityTotal = new JObject();
                    quantityTotal.Add("quantity", crates && prod.HasCrate ? GetCrateToken(totalPickerQuantity, prod.CrateQuantity.GetValueOrDefault(0)) : totalPickerQuantity);
                    productQuantities.Add(quantityTotal);
                    // Adds this house's picker total into the cross-house total for the product.
                    productTotals[prodGuid] = productTotals[prodGuid] + totalPickerQuantity;

                    if (colltotal != null)
                    {
                        var collectorQuantity = new JObject();
                        var differenceQuantity = new JObject();
                        var total = collectorPickings.FirstOrDefault(c => c.ProductGuid == prodGuid);
                        var totalCollectorQuantity = total == null ? 0 : total.Quantity;
                        var difference = totalCollectorQuantity - totalPickerQuantity;
                        productCollectorTotals[prodGuid] = productCollectorTotals[prodGuid] + totalCollectorQuantity;
                        // A product with no collector row gets a plain 0, even in crates view.
                        collectorQuantity.Add("quantity", total != null ? crates && prod.HasCrate ? GetCrateToken(totalCollectorQuantity, prod.CrateQuantity.GetValueOrDefault(0)) : (JToken)totalCollectorQuantity : 0);
                        productQuantities.Add(collectorQuantity);
                        // For example, collector 20 and picker 27 give −7, which in crates view
                        // with crate size 12 is "0(-7)".
                        differenceQuantity.Add("quantity", crates && prod.HasCrate ? GetCrateToken(difference, prod.CrateQuantity.GetValueOrDefault(0)) : (JToken)difference);
                        productQuantities.Add(differenceQuantity);
                    }
                }
            }
        }

        /// <summary>
        /// Splits a quantity into whole crates and a remainder. For example, 27 with crate size 12
        /// gives 27 % 12 = 3 and (27 − 3) / 12 = 2, so "2(3)"; 24 gives just "2". A negative
        /// quantity keeps the sign on both parts: −27 gives "-2(-3)". A crate size of 0 returns the
        /// quantity unchanged as a number.
        /// </summary>
        JToken GetCrateToken(int quantity, int crateSize)
        {
            if (crateSize == 0)
            {
                return quantity;
            }
            int crateRemainder = quantity % crateSize;
            int completeCrates = (quantity - crateRemainder) / crateSize;
            return crateRemainder != 0 ? $"{completeCrates}({crateRemainder})" : completeCrates.ToString();
        }

    }
}
