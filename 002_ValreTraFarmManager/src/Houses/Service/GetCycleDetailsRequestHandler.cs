/*
 * Builds the detail view of one growing cycle in one house: flush yields, product and category
 * totals, per-picker totals and daily chart series. Handle loads the house and cycle records and
 * runs the aggregate queries. It then calls ProcessFlush for each flush, and afterwards works out
 * cycle-wide picker totals over the span from the earliest flush start to the latest flush end.
 * Each request creates one dictionary that maps a category name to a Guid and passes it to every
 * category rollup, so a category gets the same made-up Guid in every flush and in the cycle
 * totals. The daily series come from GetHouseTotals and GetProductTotals, which filter by cycle
 * only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetCycleDetailsRequestHandler : DatabaseRequestHandler<GetCycleDetailsRequest, GetCycleDetailsResponse>
    {
        public GetCycleDetailsRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        #region Queries
        /// <summary>
        /// One row per flush number for the cycle and house: the first and last HouseTotal dates
        /// and the summed weight, in flush order. These dates later bound the picker queries.
        /// </summary>
        private const string Flushes =
        "select HTL_FLUSH 'Order',MIN(HTL_DATE) 'StartDate', MAX(HTL_DATE) 'EndDate', SUM(HTL_WEIGHT) 'Weight' " +
        " FROM HouseTotal " +
        " WHERE HTL_HCY_GUID=? AND HTL_HSE_GUID=? " +
        " GROUP BY HTL_FLUSH " +
        " order by HTL_FLUSH";

        /// <summary>
        /// Per flush and product quantities. MAX(PRA_WEIGHT) reduces the audited unit weights in
        /// each group to one value, and rows come out ordered by flush and then by product order.
        /// </summary>
        private const string FlushProductTotals =
            " select HTL_FLUSH 'Flush', htd_prd_guid 'ProductGuid', PRD_NAME 'ProductName', " +
            " PRD_ORDER 'ProductOrder', " +
            " MAX(PRA_WEIGHT) 'ProductWeight', " +
            " PRD_CATEGORY 'ProductCategory', " +
            " SUM(HTD_QUANTITY) 'Quantity' " +
            " FROM HouseTotalDetail " +
            " inner join HouseTotal on HTL_GUID = HTD_HTL_GUID " +
            " inner join Product on PRD_GUID = HTD_PRD_GUID " +
            " inner join ProductAudit on PRA_GUID = HTD_PRA_GUID " +
            " WHERE HTL_HCY_GUID=? AND HTL_HSE_GUID=? " +
            " GROUP BY HTL_FLUSH, htd_prd_guid, PRD_ORDER, PRD_NAME, PRD_CATEGORY " +
            " order  by HTL_FLUSH, PRD_ORDER";

        /// <summary>
        /// The same per-product rollup over the whole cycle, without splitting by flush.
        /// </summary>
        private const string CycleProductTotals =
        " select htd_prd_guid 'ProductGuid', PRD_NAME 'ProductName', PRD_CATEGORY 'ProductCategory', " +
        " PRD_ORDER 'ProductOrder', " +
        " MAX(PRA_WEIGHT) 'ProductWeight', " +
        " PRD_CATEGORY 'ProductCategory', " +
        " SUM(HTD_QUANTITY) 'Quantity' " +
        " FROM HouseTotalDetail " +
        " inner join HouseTotal on HTL_GUID = HTD_HTL_GUID " +
        " inner join Product on PRD_GUID = HTD_PRD_GUID " +
        " inner join ProductAudit on PRA_GUID = HTD_PRA_GUID " +
        " WHERE HTL_HCY_GUID=? AND HTL_HSE_GUID=? " +
        " GROUP BY htd_prd_guid, PRD_ORDER, PRD_NAME, PRD_CATEGORY " +
        " order by PRD_ORDER";

        private const string FlushPickerTotals =
        "select PRE_PKR_GUID 'PickerGuid', PKR_STICKER 'PickerSticker', PRD_NAME 'ProductName', PRD_ORDER 'ProductOrder', PRE_PRD_GUID 'ProductGuid', " +
        " MAX(PRA_WEIGHT) 'ProductWeight', " +
        " PRD_CATEGORY 'ProductCategory', " +
        " SUM(PRE_QUANTITY) 'Quantity' " +
        " from PickingRecord " +
        " inner join Product on PRD_GUID = PRE_PRD_GUID " +
        " inner join productaudit on PRE_PRA_GUID = PRA_GUID " +
        " inner join Picker on PRE_PKR_GUID = PKR_GUID" +
        " where PRE_HSE_GUID =? " +
        " AND PRE_DATE BETWEEN ? AND ?" +
        " GROUP BY PRE_PKR_GUID, PRE_PRD_GUID, PRD_NAME, PRD_ORDER, PKR_STICKER, PRD_CATEGORY " +
        " order by PKR_STICKER, PRD_ORDER";

        /// <summary>
        /// Picker and product quantities for a house between two dates, inclusive. The query
        /// filters on house and date, not on cycle, so every picking record in that date range is
        /// counted.
        /// </summary>
        private const string PickerTotals =
        "select PRE_PKR_GUID 'PickerGuid', PKR_STICKER 'PickerSticker', PRD_NAME 'ProductName', PRD_ORDER 'ProductOrder', PRE_PRD_GUID 'ProductGuid', " +
        " MAX(PRA_WEIGHT) 'ProductWeight', " +
        " PRD_CATEGORY 'ProductCategory', " +
        " SUM(PRE_QUANTITY) 'Quantity' " +
        " from PickingRecord " +
        " inner join Product on PRD_GUID = PRE_PRD_GUID " +
        " inner join productaudit on PRE_PRA_GUID = PRA_GUID " +
        " inner join Picker on PRE_PKR_GUID = PKR_GUID" +
        " where PRE_HSE_GUID =? " +
        " AND PRE_DATE BETWEEN ? AND ?" +
        " GROUP BY PRE_PKR_GUID, PRE_PRD_GUID, PRD_NAME, PRD_ORDER, PKR_STICKER, PRD_CATEGORY " +
        " order by PKR_STICKER, PRD_ORDER";

        /// <summary>
        /// One row per HouseTotal day for the cycle, ordered by date. GetHouseTotals relies on this
        /// ordering to keep each flush series chronological.
        /// </summary>
        private const string HouseTotals = 
            "SELECT HTL_DATE as [Date], HTL_WEIGHT as [Weight], HTL_FLUSH as [Flush], HTL_ESTIMATED_WEIGHT_PER_TONNE [EstimatedWeight] FROM HouseTotal where HTL_HCY_GUID=? ORDER BY HTL_DATE";

        /// <summary>
        /// Daily quantities per product for the cycle. The weight comes from the Product table
        /// (PRD_WEIGHT), not from the audited weight used by the other queries.
        /// </summary>
        private const string HouseProductTotals =
            "select HTL_DATE as [Date], HTD_PRD_GUID as [ProductGuid], PRD_CATEGORY as [Category], PRD_WEIGHT as [ProductWeight], " + 
            " SUM(HTD_QUANTITY) as [Quantity] " +
            " FROM HouseTotal  " +
            "	inner join HouseTotalDetail on HTL_GUID=HTD_HTL_GUID " +
            "	inner join Product on HTD_PRD_GUID = PRD_GUID " +
            " WHERE HTL_HCY_GUID=? " +
            " GROUP BY HTL_DATE, HTD_PRD_GUID, PRD_WEIGHT, PRD_CATEGORY " +
            " order by HTL_DATE";
        #endregion

        public override GetCycleDetailsResponse Handle(GetCycleDetailsRequest request)
        {
            var house = request.HouseGuid;
            var cycle = request.CycleGuid;

            var h = Database.Get<HouseData>(house);
            var hc = Database.Get<HouseCycleData>(cycle);

            List<Flush> flushes = Database.Query<Flush>(Flushes, cycle, house);
            var flushProducts = Database.Query<FlushProductTotal>(FlushProductTotals, cycle, house);
            var productTotals = Database.Query<ProductTotal>(CycleProductTotals, cycle, house);
            // Only area rows with a null date are read. ProcessFlush expects these to hold at most
            // one area per picker for each flush.
            var flushAreas = Database.Query<HouseCycleFlushAreaData>("SELECT * FROM HouseCycleFlushArea WHERE HFA_HCY_GUID=? AND HFA_DATE IS NULL", cycle);
            var flushTarget = Database.Query<HouseCycleFlushData>("SELECT * FROM HouseCycleFlush WHERE HCF_HCY_GUID=?", cycle);
            var flushAreaLookup = flushAreas.ToLookup(a => a.Flush);
            // Shared by every ToCategoriesList call in this request. It fills lazily, so the first
            // call that meets a category fixes its Guid.
            var categoryGuidLookup = new Dictionary<string, Guid>();
            SanitiseDuplicateProducts(productTotals);
            List<PickerProductTotal> pickings;
            List<Tuple<string, Guid, decimal, List<PickerProductTotal>>> pickerTotals;
            List<Tuple<string, Guid, decimal, List<PickerProductTotal>>> pickerCategoryTotals;
            List<Tuple<string, List<Tuple<DateTime, double>>>> productTotalsData;
            List<ProductTotal> categories;
            List<Tuple<string, List<Tuple<DateTime, double>>>> totalData;
            // Must run before the cycle-wide category rollups below, so that flushes and cycle
            // totals draw category Guids from the same dictionary.
            foreach (var flush in flushes)
                ProcessFlush(flush, flushProducts, flushTarget, flushAreaLookup, house, categoryGuidLookup);

            // Min and Max throw on an empty sequence, so a cycle with no flushes gets an empty
            // picker list instead of a query.
            pickings = flushes.Count > 0
                ? Database.Query<PickerProductTotal>(PickerTotals, house,
                    flushes.Min(f => f.StartDate), flushes.Max(f => f.EndDate))
                : new List<PickerProductTotal>();
            SanitiseDuplicateProducts(pickings);
            // Cycle-level picker rows carry an area of zero, because picked areas are recorded per
            // flush only.
            pickerTotals =
                pickings.GroupBy(t => t.PickerGuid)
                    .Select(
                        pt =>
                            new Tuple<string, Guid, decimal, List<PickerProductTotal>>(
                                pt.First().PickerSticker,
                                pt.Key,
                                decimal.Zero,
                                pt.Select(a => a).ToList()))
                    .ToList();
            pickerCategoryTotals = pickerTotals.Select(t => new Tuple<string, Guid, decimal, List<PickerProductTotal>>(t.Item1, t.Item2, decimal.Zero, ToCategoriesList(t.Item4, categoryGuidLookup))).ToList();
            // A null compost weight becomes zero. Every tonne-based estimate then rounds to 0, and
            // GetHouseTotals leaves that series out.
            totalData = GetHouseTotals(cycle, hc.CompostWeight.GetValueOrDefault(decimal.Zero), hc.Area);
            categories = ToCategoriesList(productTotals, categoryGuidLookup);
            productTotalsData = GetProductTotals(cycle);
            return new GetCycleDetailsResponse
            {
                Cycle = new HouseCycleDetails
                {
                    Cycle = hc,
                    HouseName = h.Name,
                    Flushes = flushes,
                    Products = productTotals,
                    Categories = categories,
                    PickerTotals = pickerTotals,
                    PickerCategoryTotals = pickerCategoryTotals,
                    DailyTotals = totalData,
                    DailyProductTotals = productTotalsData
                }
            };
        }

        /// <summary>
        /// Fills a flush's product totals, category totals, target yield and per-picker totals in
        /// place. Picker rows are queried again over this flush's own start and end dates, and each
        /// picker is paired with the area recorded for it in this flush.
        /// </summary>
        private void ProcessFlush(Flush flush, IEnumerable<FlushProductTotal> flushProducts, List<HouseCycleFlushData> flushTarget, ILookup<int, HouseCycleFlushAreaData> flushArea, Guid house, Dictionary<string, Guid> categoryGuidLookup)
        {
            flush.ProductTotals = new List<ProductTotal>();
            flush.ProductTotals.AddRange(flushProducts.Where(p => p.Flush == flush.Order));
            // Category totals are keyed by ProductCategory, not by name, so renaming duplicates
            // afterwards does not change them.
            flush.ProductCategoryTotals = ToCategoriesList(flush.ProductTotals, categoryGuidLookup);
            var tfte = flushTarget.FirstOrDefault(tf => tf.Flush == flush.Order);
            // A flush with no target row keeps its existing TargetYield; a target row with a null
            // yield sets it to zero.
            if (tfte != null)
                flush.TargetYield = tfte.TargetYield.GetValueOrDefault(decimal.Zero);
            SanitiseDuplicateProducts(flush.ProductTotals);

            var areas = new List<HouseCycleFlushAreaData>();
            if (flushArea.Contains(flush.Order))
                areas.AddRange(flushArea[flush.Order]);
            // ToDictionary throws if one picker has two undated area rows for the same flush.
            var pickedAreasLookup = areas.ToDictionary(a => a.PickerGuid, b => b.Area);

            var pickerGroups = Database.Query<PickerProductTotal>(PickerTotals, house, flush.StartDate,
                flush.EndDate);
            SanitiseDuplicateProducts(pickerGroups);
            flush.PickerTotals =
                pickerGroups.GroupBy(t => t.PickerGuid)
                    .Select(
                        pt =>
                            new Tuple<string, Guid, decimal, List<PickerProductTotal>>(
                                pt.First().PickerSticker,
                                pt.Key,
                                pickedAreasLookup.ContainsKey(pt.Key) ? pickedAreasLookup[pt.Key] : decimal.Zero,
                                pt.Select(a => a).ToList()))
                    .ToList();
            flush.PickerCategoryTotals = new List<Tuple<string, Guid, decimal, List<PickerProductTotal>>>();
            foreach (var grp in flush.PickerTotals)
                flush.PickerCategoryTotals.Add(new Tuple<string, Guid, decimal, List<PickerProductTotal>>(grp.Item1, grp.Item2, grp.Item3, ToCategoriesList(grp.Item4, categoryGuidLookup)));
        }

        /// <summary>
        /// Produces one daily weight series per product category. Each point is the sum over that
        /// day's products of Quantity × ProductWeight, rounded to one decimal place. For example,
        /// 10 × 0.25 plus 4 × 0.5 gives 4.5. Blank categories are merged into a series labelled "No
        /// category", and the series are returned sorted by label.
        /// </summary>
        private List<Tuple<string, List<Tuple<DateTime, double>>>> GetProductTotals(Guid cycle)
        {
            var totals = Database.Query<DailyProductTotal>(HouseProductTotals, cycle);
            var data = new List<Tuple<string, List<Tuple<DateTime, double>>>>();
            if (totals.Count == 0)
                return data;
            foreach (var category in totals.GroupBy(f => f.Category).Select(g => new { Key = g.Key, Items = g }))
            {
                var series = category.Items.GroupBy(b => b.Date)
                    .Select(
                        g =>
                            new Tuple<DateTime, double>(g.Key,
                                Math.Round(Convert.ToDouble(g.Sum(cc => cc.Weight)), 1))).ToList();
                data.Add(new Tuple<string, List<Tuple<DateTime, double>>>(
                    string.IsNullOrWhiteSpace(category.Key) ? "No category" : category.Key, series));
            }
            return data.OrderBy(r => r.Item1).ToList();
        }

        /// <summary>
        /// Returns one series per flush, labelled "Flush n", with each day's weight rounded to one
        /// decimal. It can then add two estimate series, which are appended only if at least one of
        /// their points is positive.
        /// </summary>
        private List<Tuple<string, List<Tuple<DateTime, double>>>> GetHouseTotals(Guid cycle, decimal compostWeight, int area)
        {
            var rows = Database.Query<DailyTotal>(HouseTotals, cycle);
            var data = new List<Tuple<string, List<Tuple<DateTime, double>>>>();
            if (rows.Count > 0)
            {
                var flushGroups = rows.GroupBy(t => t.Flush).Select(g => new { Key = g.Key, Items = g });
                foreach (var flushGroup in flushGroups)
                {
                    var totals =
                        flushGroup.Items.Select(f => new Tuple<DateTime, double>(f.Date, Math.Round(Convert.ToDouble(f.Weight), 1)))
                            .ToList();
                    data.Add(
                        new Tuple<string, List<Tuple<DateTime, double>>>(string.Format("Flush {0}", flushGroup.Key), totals));
                }
            }

            // Estimated yield
            var estimates =
                Database.Query<HouseEstimate>("SELECT * FROM HouseEstimate where HST_HCY_GUID=? order by HST_DATE ", cycle);
            // Estimate rows that share a date are summed. For example, per-tonne values of 0.2 and
            // 0.1 with a compost weight of 50 give (0.3 × 50) = 15.0 for that date.
            var estimateGroups = estimates.GroupBy(e => e.Date);
            if (estimateGroups.Any())
            {
                var per = new Tuple<string, List<Tuple<DateTime, double>>>("Estimate",
                    estimateGroups.Select(e => new Tuple<DateTime, double>(e.Key,
                        Math.Round(
                            Convert.ToDouble(e.Sum(d => d.WeightPerTonne)*compostWeight), 1))).ToList());
                if (per.Item2.Any(i => i.Item2 > 0d))
                    data.Add(per);
                // The same daily sums, scaled by the cycle's area instead of compost weight.
                var pe = new Tuple<string, List<Tuple<DateTime, double>>>("Estimate per metre",
                    estimateGroups.Select(e => new Tuple<DateTime, double>(e.Key,
                        Math.Round(Convert.ToDouble(e.Sum(d => d.WeightPerMeter)*area), 1))).ToList());
                if (pe.Item2.Any(i => i.Item2 > 0D))
                    data.Add(pe);
            }

            return data;
        }

        /// <summary>
        /// Collapses a picker's product rows into one row per category. Null or empty input is
        /// returned as it is. The picker fields are copied from the first row of each group, so
        /// callers pass rows that belong to a single picker.
        /// </summary>
        private static List<PickerProductTotal> ToCategoriesList(List<PickerProductTotal> products, Dictionary<string, Guid> categoryGuidLookup)
        {
            if (products == null || products.Count == 0)
                return products;
            // Quantity is fixed at one and ProductWeight holds the group's total weight, so weight
            // × quantity still gives the category total. For example, 10 × 0.25 and 4 × 0.5 become
            // weight 4.5, quantity 1. A null category sorts first.
            return products.GroupBy(p => p.ProductCategory).Select(g =>
                new PickerProductTotal
                {
                    ProductGuid = GetCategoryGuid(categoryGuidLookup, g.Key),
                    PickerGuid = g.First().PickerGuid,
                    PickerSticker = g.First().PickerSticker,
                    ProductCategory = g.Key,
                    Quantity = decimal.One,
                    ProductWeight = g.Sum(s => s.ProductWeight * s.Quantity),
                    ProductName = g.Key
                }).OrderBy(c => c.ProductCategory).ToList();
        }

        /// <summary>
        /// Where more than one row has the same ProductGuid, every such row has its weight appended
        /// to its name in parentheses, so the rows can be told apart. Rows whose product appears
        /// only once are left unchanged. The rows are changed in place.
        /// </summary>
        private static void SanitiseDuplicateProducts(IEnumerable<ProductTotal> totals)
        {
            foreach (var grp in totals.GroupBy(c => c.ProductGuid).Where(grp => grp.Count() > 1))
                foreach (var t in grp)
                    t.ProductName = string.Format("{0} ({1})", t.ProductName, t.ProductWeight.ToWeightString());
        }

        /// <summary>
        /// The ProductTotal version of the category rollup, with the same Quantity-of-one
        /// convention and the same shared Guid lookup.
        /// </summary>
        private static List<ProductTotal> ToCategoriesList(List<ProductTotal> products, Dictionary<string, Guid> categoryGuidLookup)
        {
            if (products == null || products.Count == 0)
                return products;
            return products.GroupBy(p => p.ProductCategory).Select(g =>
                new ProductTotal
                {
                    ProductGuid = GetCategoryGuid(categoryGuidLookup, g.Key),
                    ProductCategory = g.Key,
                    Quantity = decimal.One,
                    ProductWeight = g.Sum(s => s.ProductWeight * s.Quantity),
                    ProductName = g.Key
                }).OrderBy(c => c.ProductCategory).ToList();
        }

        /// <summary>
        /// Maps a category name to a stable Guid for the current request. Blank names share the key
        /// "No Category". An unseen key gets a new Guid, which is stored so that later calls return
        /// the same value.
        /// </summary>
        private static Guid GetCategoryGuid(Dictionary<string, Guid> lookup, string category)
        {
            var key = string.IsNullOrWhiteSpace(category) ? "No Category" : category;
            Guid guid;
            if (!lookup.TryGetValue(key, out guid))
            {
                guid = Guid.NewGuid();
                lookup[key] = guid;
            }
            return guid;
        }

        /// <summary>
        /// One row of the HouseTotals query, mapped by column alias.
        /// </summary>
        public class DailyTotal
        {
            public DateTime Date { get; set; }

            public int Flush { get; set; }

            public decimal Weight { get; set; }

            public decimal EstimatedWeight { get; set; }
        }

        /// <summary>
        /// One row of the HouseProductTotals query. It computes its own total weight and makes all
        /// blank categories look alike.
        /// </summary>
        public class DailyProductTotal
        {
            private string category;

            public DateTime Date { get; set; }
            
            public int Quantity { get; set; }
            
            public Guid ProductGuid { get; set; }
            
            public decimal ProductWeight { get; set; }

            public string Category
            {
                // Null, empty and whitespace categories all read as null, so GroupBy places them
                // in one group.
                get { return (string.IsNullOrWhiteSpace(category) ? null : category); }
                set { category = value; }
            }
            
            public decimal Weight
            {
                // Unit weight times quantity. For example, 12 units at 0.25 give 3.0.
                get { return Quantity*ProductWeight; }
            }

        }
    }
}
