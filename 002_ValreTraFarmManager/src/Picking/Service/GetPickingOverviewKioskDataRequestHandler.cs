/*
 * Builds the kiosk data for one day. Houses, all products and all pickers, active or not, are
 * loaded through nested requests into lookups by guid. Picking records are then summed per house,
 * picker and product. Each row goes both to its own house entry and to a combined "Overview"
 * entry. Houses are sorted by name, every entry's pickers are sorted by weight from heaviest down,
 * and the overview is appended last.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingOverviewKioskDataRequestHandler : DatabaseRequestHandler<GetPickingOverviewKioskDataRequest, GetPickingOverviewKioskDataResponse>
    {
        public GetPickingOverviewKioskDataRequestHandler(IDatabase database) : base(database)
        {

        }

        public override GetPickingOverviewKioskDataResponse Handle(GetPickingOverviewKioskDataRequest request)
        {
            Dictionary<Guid, HouseData> houses = Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest()).Houses
                .ToDictionary(h => h.Guid);

            var products =  Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest
            {
                ActiveOnly = false
            }).Products;


            Dictionary<Guid, ProductData> productsLookup = products
                .ToDictionary(p => p.Guid);


            // Inactive pickers are included so that records by a since-deactivated picker can
            // still be resolved; an unknown picker guid makes AddToHouse throw
            // KeyNotFoundException.
            Dictionary<Guid, PickerData> pickers = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest
            {
                ActiveOnly = false
            }).Pickers.ToDictionary(p => p.Guid);

            // Rows with quantity zero or below are dropped before summing. Ordering by house guid
            // puts each house's rows together, which the house switch below relies on; unordered
            // rows would produce the same house more than once. MAX of the updated time feeds
            // LastUpdatedTime.
            List<Data.PickedQuantity> results = Database.Query<Data.PickedQuantity>("SELECT PRE_HSE_GUID, PRE_PKR_GUID, PRE_PRD_GUID, SUM(PRE_QUANTITY) PRE_QUANTITY, MAX(PRE_UPDATED_TIME) PRE_UPDATED_TIME  FROM PickingRecord where PRE_DATE=? AND PRE_QUANTITY >0  GROUP BY  PRE_HSE_GUID, PRE_PKR_GUID, PRE_PRD_GUID order by PRE_HSE_GUID, PRE_PKR_GUID", request.Date.Date);

            PickingOverviewKioskHouse house = null;
            var houseList = new List<PickingOverviewKioskHouse>();

            // The overview entry never gets a HouseGuid and is built from every row, so it sums
            // across all houses.
            var overHall = new PickingOverviewKioskHouse();
            overHall.House = "Overview";
            overHall.Data = new List<object>();
            overHall.Products = new List<ProductData>();
            overHall.ProductLookup = new Dictionary<Guid, ProductData>();
            foreach (var pickedQuantity in results)
            {
                // A new house entry starts whenever the house guid changes from the previous row;
                // the first row always starts one.
                if (house == null || house.HouseGuid != pickedQuantity.HouseGuid)
                {
                    house = new PickingOverviewKioskHouse();
                    house.HouseGuid = pickedQuantity.HouseGuid;
                    // The houses lookup throws if a record names a house not returned by
                    // GetHousesRequest.
                    house.House = houses[pickedQuantity.HouseGuid].Name;
                    house.Data = new List<object>();
                    house.Products = new List<ProductData>();
                    house.ProductLookup = new Dictionary<Guid, ProductData>();
                    houseList.Add(house);
                }

                AddToHouse(pickedQuantity, house, pickers, productsLookup);
                AddToHouse(pickedQuantity, overHall, pickers, productsLookup);
            }


            // Sorting happens before the overview is added, so the overview stays last whatever
            // its name.
            houseList.Sort((l, r) => string.CompareOrdinal(l.House, r.House));

            foreach (var item in houseList)
            {
                Process(item);
            }

            Process(overHall);
            houseList.Add(overHall);

            return new GetPickingOverviewKioskDataResponse
            {
                Houses = houseList
            };
        }

        /// <summary>
        /// Folds one summed row into a house entry. It raises the entry's latest update time and
        /// finds or creates the picker, adding the row's quantity under the product. It also adds
        /// the row's weight and value and records the product the first time it appears.
        /// </summary>
        private static void AddToHouse(Data.PickedQuantity pickedQuantity, PickingOverviewKioskHouse house, Dictionary<Guid, PickerData> pickers, Dictionary<Guid, ProductData> products)
        {
            // Rows without an update time leave LastUpdatedTime unchanged.
            if (pickedQuantity.UpdatedTime.HasValue)
            {
                if (pickedQuantity.UpdatedTime.Value > house.LastUpdatedTime)
                {
                    house.LastUpdatedTime = pickedQuantity.UpdatedTime.Value;
                }
            }

            // Each picker is created once per house entry and kept in both PickerLookup and
            // Pickers, in first-seen order.
            if (!house.PickerLookup.TryGetValue(pickedQuantity.PickerGuid, out PickingOverviewKioskPicker picker))
            {
                picker = new PickingOverviewKioskPicker();
                var pickerData = pickers[pickedQuantity.PickerGuid];
                picker.Name = pickerData.ToString();
                picker.Guid = pickerData.Guid;
                house.PickerLookup[pickedQuantity.PickerGuid] = picker;
                house.Pickers.Add(picker);
            }

            ProductData product = products[pickedQuantity.ProductGuid];

            decimal quantity = pickedQuantity.Quantity;
            // Crate products are counted in crates: 30 units with CrateQuantity 12 give 2.5. A
            // null or zero CrateQuantity keeps the unit count, and the fallback of 1 is never
            // reached inside the positive check.
            if (product.HasCrate)
            {
                if (product.CrateQuantity > 0)
                {
                    quantity = quantity / product.CrateQuantity.GetValueOrDefault(1);
                }

            }

            // Adds to any earlier figure, so in the overview the same picker and product from
            // several houses are summed, like Weight and Value.
            picker.Products.TryGetValue(pickedQuantity.ProductGuid, out decimal existingQuantity);
            picker.Products[pickedQuantity.ProductGuid] = existingQuantity + quantity;

            // Weight and Value use the raw unit quantity, not the crate count shown per product.
            picker.Weight += product.Weight * pickedQuantity.Quantity;
            picker.Value += product.PickingValue * pickedQuantity.Quantity;
         

            // Each product is listed once per house, in the order it first appears.
            if (!house.ProductLookup.ContainsKey(pickedQuantity.ProductGuid))
            {
                house.Products.Add(product);
                house.ProductLookup[product.Guid] = product;
            }
        }

        private void Process(PickingOverviewKioskHouse house)
        {
           
            // Swapping l and r in the comparison gives descending weight, so the heaviest picker
            // comes first.
            house.Pickers.Sort((l, r) => r.Weight.CompareTo(l.Weight));
        }
    }
}
