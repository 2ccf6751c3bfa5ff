/*
 * Builds per-picker picked totals over a date range. The query sums positive detail quantities per
 * picker and product. Each row is attached to a PickedQuantity record for its picker, together
 * with a product subtotal and a category subtotal. Each product and category seen is also
 * collected once into its own list. Before returning, products are sorted by Order, categories by
 * name with an empty name shown as "No category", and pickers by sticker, ignoring case.
 */
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedTotalsRequestHandler : DatabaseRequestHandler<GetPickedTotalsRequest, GetPickedTotalsResponse>
    {
        /// <summary>
        /// date() on both the stored value and the parameters compares whole calendar days, so both
        /// ends of the range are inclusive, and only positive detail quantities are summed.
        /// </summary>
        private const string query =
            "SELECT PTL_PKR_GUID as PickerGuid, PTD_PRD_GUID as ProductGuid, SUM(PTD_QUANTITY) as Quantity " +
            " FROM PickingTotalDetail INNER JOIN PickingTotal on PTL_GUID=PTD_PTL_GUID " +
            " WHERE date(PTL_DATE) BETWEEN date(?) AND date(?) and PTD_QUANTITY > 0" +
            " GROUP BY PTL_PKR_GUID, PTD_PRD_GUID ";

        public GetPickedTotalsRequestHandler(IDatabase db)
            : base(db)
        {
        }

        public override GetPickedTotalsResponse Handle(GetPickedTotalsRequest request)
        {
            var productData = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest() { ActiveOnly = false }).Products;
            var pickerData = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest() { ActiveOnly = false }).Pickers;
            var pickerDictionary = pickerData.ToDictionary(p => p.Guid);

            var pickerQuantities = Database.Query<PrintingPickedQuantity>(query, request.FromDate.Date, request.ToDate.Date);

            var output = new List<Entities.PickedQuantity>();
            var products = new List<ProductData>();
            var prodDict = new Dictionary<Guid, ProductData>();
            var categories = new List<ProductData>();
            var categoryDict = new Dictionary<string, ProductData>();
            Entities.PickedQuantity currRecord = null;

            foreach (var item in pickerQuantities)
            {
                // A new record starts whenever the picker differs from the previous row's, so rows
                // of one picker must arrive together to give one record per picker.
                if (currRecord == null || currRecord.Picker.Guid != item.PickerGuid)
                {
                    PickerData pickerData2;
					// A row whose picker is not in the picker list is logged and skipped, and
					// currRecord stays unchanged.
					if (!pickerDictionary.TryGetValue(item.PickerGuid, out pickerData2))
					{
						LogManager.Log<GetPickedTotalsRequestHandler>(new Exception(string.Format("Picker with GUID:{0} was not found (GetPickedTotalsRequestHandler) but was in results for date range: {1} - {2}", item.PickerGuid, request.FromDate.Date.ToShortDateString(), request.ToDate.Date.ToShortDateString())));
                        continue;
					}
					currRecord = new Entities.PickedQuantity(pickerData2);
					output.Add(currRecord);
                }

                ProductData prod;
                // Each product is looked up once, then cached, so the products list gains each
                // product only once.
                if (!prodDict.TryGetValue(item.ProductGuid, out prod))
                {
                    var p = productData.Find(prd => prd.Guid == item.ProductGuid);
                    prod = p;
                    products.Add(p);
                    prodDict[p.Guid] = p;
                }

                // A product without crates passes crate size 0.
                currRecord.Add(prod.Name, item.ProductGuid, prod.HasCrate ? prod.CrateQuantity.GetValueOrDefault() : 0, prod.Weight, item.Quantity, prod.PickingValue);

                // A null category is merged with an empty one under the same key.
                var catName = prod.Category ?? string.Empty;
                ProductData category;
                if (!categoryDict.TryGetValue(catName, out category))
                {
                    // A category is represented by a new ProductData with a fresh GUID, so
                    // category GUIDs differ on each request.
                    category = new ProductData();
                    category.Guid = Guid.NewGuid();
                    category.Name = catName;
                    categoryDict[catName] = category;
                    categories.Add(category);
                }

                currRecord.AddCategory(catName, category.Guid, prod.Weight, item.Quantity, prod.PickingValue);

            }

            products.Sort((a, b) => a.Order.CompareTo(b.Order));
            categories.Sort((a, b) => a.Name.CompareTo(b.Name));
            foreach (var category in categories)
            {
                // Renaming happens after sorting, so the empty-named category sorts first and then
                // shows as "No category".
                if (string.IsNullOrEmpty(category.Name))
                {
                    category.Name = "No category";
                }
            }

            output.Sort((a, b) => string.Compare(a.Picker.Sticker, b.Picker.Sticker, StringComparison.OrdinalIgnoreCase));
            return new GetPickedTotalsResponse()
            {
                Properties = output,
                Products = products,
                Categories = categories,
            };
        }
    }
}
