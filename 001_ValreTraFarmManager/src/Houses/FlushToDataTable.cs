/*
 * Turns a flush's per-picker and per-product totals into rows of dynamic objects plus matching
 * column definitions for a Telerik GridView. Rows and columns share string keys: the picker name,
 * the total, optionally area and weight per area, and one key per product GUID. Each column's
 * binding uses its key to find the cell in each row. Each picker gets one row whose product cells
 * hold a weight, a unit count or a percentage, depending on the view option. A last row labelled
 * Total sums the product totals. The extension overload only chooses between product and category
 * totals and asks for area columns.
 */
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Houses.Views;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Houses
{
    static class FlushToDataTable
    {
        /// <summary>
        /// These keys are both row field names and column binding paths; AreaKey is also the area
        /// column header and the unit inside the weight-per-area key.
        /// </summary>
        const string PickerKey = "Picker";
        const string TotalKey = "Total";
        const string AreaKey = "m²";

        /// <summary>
        /// Picks product-level or category-level totals from the flush and always passes true for
        /// showArea, so the any-area check below decides whether area columns appear; the flush
        /// Weight feeds the total row percentages.
        /// </summary>
        public static List<dynamic> ToDataTable(this Flush flush, CycleViewOption viewOption, bool products, int area, out List<GridViewDataColumn> columns)
        {
            return ToDataTable(products ? flush.ProductTotals : flush.ProductCategoryTotals,
                                     products ? flush.PickerTotals : flush.PickerCategoryTotals,
                                     flush.Weight, viewOption, true, area, out columns);
        }
        
        public static List<dynamic> ToDataTable(
            List<ProductTotal> productTotals,
            List<Tuple<string, Guid, decimal, List<PickerProductTotal>>> pickerTotals,
            decimal weight,
            CycleViewOption viewOption,
            bool showArea,
            int area,
            out List<GridViewDataColumn> columns)
        {
            // Built once so the weight-per-area column and every row's matching field share one
            // key, for example "kg per m²" when the weight unit is kg.
            var weightKey = string.Format("{0} per {1}", FarmConfiguration.WeightUnit, AreaKey);

            var data = new List<dynamic>();
            columns = new List<GridViewDataColumn>();
            dynamic total = new ExpandoObject();

            var pickerColumn = new GridViewDataColumn { DataMemberBinding = new System.Windows.Data.Binding(PickerKey), IsReadOnly = true };
            columns.Add(pickerColumn);
            var totalColumn = new GridViewDataColumn { DataMemberBinding = new System.Windows.Data.Binding(TotalKey) { StringFormat = "{0:N1}" }, IsReadOnly = true };
            columns.Add(totalColumn);

            // Only show the area columns when at least one picker has an area
            showArea = showArea && pickerTotals.Any(p => p.Item3 > 0);
            if (showArea)
            {
                var areaColumn = new GridViewDataColumn { Header = AreaKey, DataMemberBinding = new System.Windows.Data.Binding(AreaKey) { StringFormat = "{0:N1}" }, DataType = typeof(double), IsReadOnly = true };
                columns.Add(areaColumn);
                var wpcColumn = new GridViewDataColumn { Header = weightKey, DataMemberBinding = new System.Windows.Data.Binding(weightKey) { StringFormat = "{0:N1}" }, DataType = typeof(double), IsReadOnly = true };
                columns.Add(wpcColumn);
            }

            // For each product, 100 divided by the product's total weight. Multiplying a picker's
            // weight by it gives that picker's share in percent: 50 units of 2 give 100 / 100 =
            // 1.0, so a picker weight of 20 becomes 20 %. A product with zero quantity or weight
            // gets 0.
            var ggMix = new Dictionary<Guid, double>();
            foreach (var product in productTotals)
            {
                // The header suffix follows the view: " %" for either percentage view, nothing for
                // unit counts, otherwise the weight unit. The binding path is the product GUID
                // text, which is also the row field key.
                var col = new GridViewDataColumn
                {
                    Header = product.ProductName + (viewOption == CycleViewOptions.YieldPercentage ||
                                                    viewOption == CycleViewOptions.YieldPickerPercentage ? " %" :
                                                    viewOption == CycleViewOptions.YieldProductUnits ? "" :
                                                    " " + FarmConfiguration.WeightUnit),
                    DataMemberBinding = new System.Windows.Data.Binding(product.ProductGuid.ToString()) { StringFormat = "{0:N1}" },
                    DataType = typeof(double),
                    IsReadOnly = true,
                    IsFilterable = false
                };
                columns.Add(col);
                ggMix[product.ProductGuid] = product.Quantity > 0 && product.ProductWeight > 0 ?
                    (double)(100 / (product.Quantity * product.ProductWeight)) : 0;
            }
            foreach (var pickerData in pickerTotals)
            {
                var row = new ExpandoObject();
                data.Add(row);
                IDictionary<string, object> fields = row;
                fields[PickerKey] = pickerData.Item1;
                // The sum of CalculateWeight over the picker's products, or 0 when the list is
                // null or empty.
                var pickerTotal = pickerData.Item4 != null && pickerData.Item4.Count > 0 ? (double)pickerData.Item4.Sum(s => s.CalculateWeight()) : 0;
                var area1 = pickerData.Item3;
                // ToDictionary throws if a picker lists the same ProductGuid twice; a null list
                // becomes an empty lookup.
                var flushPickerProductData = (pickerData.Item4 ?? new List<PickerProductTotal>()).ToDictionary(i => i.ProductGuid);
                foreach (var productTotal in productTotals)
                {
                    PickerProductTotal p;
                    if (flushPickerProductData.TryGetValue(productTotal.ProductGuid, out p))
                    {
                        var weightAsDouble = Convert.ToDouble(p.ProductWeight * p.Quantity);
                        var pt = productTotals.FirstOrDefault(
                                                pt2 => pt2.ProductGuid == p.ProductGuid
                                                       && pt2.ProductName == p.ProductName)
                                 ??
                                 productTotals.FirstOrDefault(
                                                pt2 => pt2.ProductGuid == p.ProductGuid);
                        if (pt != null)
                        {
                            if (viewOption == CycleViewOptions.YieldPickerPercentage)
                            {
                                // Share of the picker's own total: 20 out of a picker total of 80
                                // gives 100 / 80 * 20 = 25.
                                fields[pt.ProductGuid.ToString()] = pickerTotal > 0 ? 100 / pickerTotal * weightAsDouble : 0;
                            }
                            else if (viewOption == CycleViewOptions.YieldPercentage)
                            {
                                fields[pt.ProductGuid.ToString()] = ggMix[p.ProductGuid] * weightAsDouble;
                            }
                            else if (viewOption == CycleViewOptions.YieldProductUnits)
                            {
                                fields[pt.ProductGuid.ToString()] = (double)p.Quantity;
                            }
                            else
                            {
                                fields[pt.ProductGuid.ToString()] = weightAsDouble;
                            }
                        }
                    }
                    else
                    {
                        // A product the picker has none of gets null rather than 0.
                        fields[productTotal.ProductGuid.ToString()] = null;
                    }
                }
                fields[TotalKey] = pickerTotal;
                if (showArea)
                {
                    // Weight per area divides the picker total by that picker's own area: 120 over
                    // 40 m² gives 3.0. With no area, both cells are 0.
                    fields[AreaKey] = area1 > 0 ? (double)area1 : 0;
                    fields[weightKey] = area1 > 0 ? pickerTotal / (double)area1 : 0;
                }
            }
            // The total row is added after every picker row, so it comes last; its picker cell
            // holds the word Total.
            IDictionary<string, object> subTotal = total;
            subTotal[PickerKey] = TotalKey;
            var totalPicker = 0.0M;
            // 100 divided by the flush weight, or 0 for a weight of 0. A product's weight becomes
            // its share of the whole flush: 100 out of 400 gives 25.
            var ggMixWeight = weight == 0 ? 0 : 100 / weight;
            foreach (var p in productTotals)
            {
                var weightAsDecimal = p.ProductWeight * p.Quantity;
                var pt = productTotals.FirstOrDefault(pt2 => pt2.ProductGuid == p.ProductGuid
                                                            && pt2.ProductName == p.ProductName)
                            ??
                            productTotals.FirstOrDefault(pt2 => pt2.ProductGuid == p.ProductGuid);
                if (pt != null)
                {
                    // Both percentage views use the flush-wide share here, because the total row
                    // has no single picker total to divide by.
                    subTotal[pt.ProductGuid.ToString()] = (double)(viewOption == CycleViewOptions.YieldPercentage || viewOption == CycleViewOptions.YieldPickerPercentage
                                                                       ? ggMixWeight * weightAsDecimal
                                                                       : viewOption == CycleViewOptions.YieldProductUnits
                                                                         ? p.Quantity
                                                                         : weightAsDecimal);
                    totalPicker += weightAsDecimal;
                }
            }
            subTotal[TotalKey] = totalPicker;
            if (showArea)
            {
                // Uses the area argument, not a sum of the pickers' areas; an area of 0 gives 0
                // weight per area.
                subTotal[AreaKey] = (double)area;
                subTotal[weightKey] = (double)(area > 0 ? totalPicker / area : 0);
            }
            data.Add(total);

            return data;
        }
    }
}
