/*
 * Lists house cycles, optionally limited by a fill or end date range or to cycles with no end
 * date. Each cycle is filled in with its house name, an area fallback, the compost supplier name,
 * per-flush weights, picking cost and sale values. Handle first loads houses and suppliers into
 * dictionaries through other requests, then runs a per-product flush query grouped by cycle, and
 * finally runs the cycle query with a callback built from those three lookups. The flush query and
 * cycle query share the same WHERE conditions, so the lookup covers the same cycles. Lookup
 * failures and flush errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    /// <summary>
    /// DateFilter turns date limits on, DateFilterIsFillDate picks fill date instead of end date,
    /// and CurrentCycles applies only when no date limit is in use.
    /// </summary>
    public class GetCyclesRequest : Request
    {
        public bool DateFilter { get; set; }
        public bool DateFilterIsFillDate { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public bool CurrentCycles { get; set; }
    }

    internal class GetCyclesRequestHandler : DatabaseRequestHandler<GetCyclesRequest, GetCyclesResponse>
    {
        /// <summary>
        /// Sums quantity per cycle, flush and product along with the audited weight, picking value,
        /// price and currency, skipping zero or negative quantities; {0} takes extra conditions,
        /// which must start with AND.
        /// </summary>
        private const string getflushproductsSql = "SELECT HTL_HCY_GUID HouseCycleGuid, HTL_FLUSH Flush, HTD_PRD_GUID ProductGuid, SUM(HTD_QUANTITY) Quantity, PRA_WEIGHT ProductWeight, PRA_PICKING_VALUE ProductPickingPrice, PRA_PRICE ProductPrice, PRA_PRICE_CURRENCY ProductPriceCurrency FROM HouseTotalDetail " +
 " INNER JOIN HouseTotal ON HTL_GUID = HTD_HTL_GUID " +
 " INNER JOIN ProductAudit ON PRA_GUID = HTD_PRA_GUID " +
 " INNER JOIN HouseCycle on HTL_HCY_GUID = HCY_GUID " +
 " WHERE HTD_QUANTITY>0 {0}" +
 " GROUP BY HTL_HCY_GUID,HTL_FLUSH, HTD_PRD_GUID, PRA_WEIGHT, PRA_PICKING_VALUE, PRA_PRICE, PRA_PRICE_CURRENCY ORDER BY HTL_HCY_GUID, HTL_FLUSH";

        public GetCyclesRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetCyclesResponse Handle(GetCyclesRequest request)
        {
            var sw = Stopwatch.StartNew();
            // Keyed by Guid so the callback can look up each cycle's house and supplier without
            // further queries; duplicate Guids would make ToDictionary throw.
            var houses = Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest()).Houses.ToDictionary(h=> h.Guid);
            var suppliers = Execute<GetSuppliersRequest, GetSuppliersResponse>(new GetSuppliersRequest()).Suppliers.ToDictionary(h => h.Guid);
            List<HouseCycle> cycles = null;
            // A date filter needs DateFilter plus at least one bound; otherwise the CurrentCycles
            // flag or the unfiltered branch is used.
            if (request.DateFilter && (request.FromDate != null || request.ToDate != null))
            {
                var isFillDate = request.DateFilterIsFillDate;
                var filterFromDate = request.FromDate != null;
                var filterToDate = request.ToDate != null;
                // Parameters are added from-date first and then to-date, matching the order of the
                // ? placeholders built below, and both are truncated to midnight.
                var p = new List<object>();
                if (filterFromDate)
                {
                    p.Add(request.FromDate.Value.Date);
                }

                if (filterToDate)
                {
                    p.Add(request.ToDate.Value.Date);
                }

                // With only FromDate set and fill dates chosen, this inserts " AND
                // HCY_FILL_DATE>=?" into {0}, so the product rows match the cycles selected next.
                string flushSql = string.Format(getflushproductsSql, (filterFromDate ? " AND " + (isFillDate ? "HCY_FILL_DATE>=?" : "HCY_END_DATE>=?") : "") + (filterToDate ? " AND " +(isFillDate? "HCY_FILL_DATE<=?": "HCY_END_DATE<=?") : ""));
                var flushes = Database.Query<CycleFlushProduct>(flushSql, p.ToArray()).ToLookup(h=>h.HouseCycleGuid);

                // The LEFT JOIN keeps cycles with no pick records, for which DaysPicked counts 0,
                // and the newest fill date comes first.
                cycles = Database.Query<HouseCycle>(@"SELECT HCY_HSE_GUID HouseGuid,HCY_GUID Guid,HCY_FILL_DATE FillDate, HCY_END_DATE EndDate, HCY_COMPOST_WEIGHT FillWeight, HCY_MOISTURE Moisture, HCY_COMPOST_SUP_GUID CompostSupplierGuid ,HCY_AREA FillArea, SUM(HTL_WEIGHT) Yield, COUNT(HTL_GUID) DaysPicked FROM HOUSECYCLE LEFT JOIN HOUSETOTAL ON HTL_HCY_GUID=HCY_GUID WHERE (HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> 'Y') " + (filterFromDate ? " AND " + (isFillDate ? "HCY_FILL_DATE>=?" : "HCY_END_DATE>=?") : "") + (filterToDate ? " AND " + (isFillDate ? "HCY_FILL_DATE<=?" : "HCY_END_DATE<=?") : "") + "GROUP BY  HCY_HSE_GUID,HCY_GUID,HCY_FILL_DATE,HCY_IS_DELETED, HCY_END_DATE, HCY_COMPOST_WEIGHT,HCY_AREA,HCY_COMPOST_SUP_GUID, HCY_MOISTURE ORDER BY HCY_FILL_DATE DESC", Callback(houses, suppliers, flushes), p.ToArray());
            }
            else if (request.CurrentCycles)
            {
                // Current cycles are those with no end date, and that condition is applied to both
                // queries.
                var flushes = Database.Query<CycleFlushProduct>(string.Format(getflushproductsSql, "AND HCY_END_DATE IS NULL")).ToLookup(h => h.HouseCycleGuid);
                cycles = Database.Query<HouseCycle>("SELECT HCY_HSE_GUID HouseGuid,HCY_GUID Guid,HCY_FILL_DATE FillDate, HCY_END_DATE EndDate, HCY_COMPOST_WEIGHT FillWeight, HCY_MOISTURE Moisture, HCY_COMPOST_SUP_GUID CompostSupplierGuid ,HCY_AREA FillArea, SUM(HTL_WEIGHT) Yield, COUNT(HTL_GUID) DaysPicked  FROM HOUSECYCLE  LEFT JOIN HOUSETOTAL ON HTL_HCY_GUID=HCY_GUID  WHERE  HCY_END_DATE IS NULL AND (HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> 'Y')  GROUP BY  HCY_HSE_GUID,HCY_GUID,HCY_IS_DELETED,HCY_FILL_DATE, HCY_END_DATE, HCY_COMPOST_WEIGHT,HCY_AREA,HCY_COMPOST_SUP_GUID, HCY_MOISTURE  ORDER BY HCY_FILL_DATE DESC", Callback(houses, suppliers, flushes));
            }
            else
            {
                // With no filter, every product flush row is loaded and grouped by cycle.
                var flushes = Database.Query<CycleFlushProduct>(string.Format(getflushproductsSql, "")).ToLookup(h => h.HouseCycleGuid);
                cycles = Database.Query<HouseCycle>("SELECT HCY_HSE_GUID HouseGuid,HCY_GUID Guid,HCY_FILL_DATE FillDate, HCY_END_DATE EndDate, HCY_COMPOST_WEIGHT FillWeight, HCY_MOISTURE Moisture, HCY_COMPOST_SUP_GUID CompostSupplierGuid ,HCY_AREA FillArea, SUM(HTL_WEIGHT) Yield, COUNT(HTL_GUID) DaysPicked  FROM HOUSECYCLE  LEFT JOIN HOUSETOTAL ON HTL_HCY_GUID=HCY_GUID  WHERE (HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> 'Y')  GROUP BY  HCY_HSE_GUID, HCY_IS_DELETED ,HCY_GUID,HCY_FILL_DATE, HCY_END_DATE, HCY_COMPOST_WEIGHT,HCY_AREA,HCY_COMPOST_SUP_GUID, HCY_MOISTURE  ORDER BY HCY_FILL_DATE DESC", Callback(houses, suppliers, flushes));
            }
            sw.Stop();

            return new GetCyclesResponse {Cycles = cycles};
        }

        /// <summary>
        /// Builds the per-row action that fills the lookup-derived fields of a HouseCycle; it only
        /// reads the three collections, so one set serves every row.
        /// </summary>
        private Action<HouseCycle> Callback(Dictionary<Guid, HouseData> houses, Dictionary<Guid, SupplierData> suppliers, ILookup<Guid, CycleFlushProduct> flushes)
        {
            return (c) =>
            {
                HouseData h;
                if (houses.TryGetValue(c.HouseGuid, out h))
                {
                    c.HouseName = h.Name;
                    // A cycle recorded with zero area takes the house's area instead.
                    if (c.FillArea == decimal.Zero)
                    {
                        c.FillArea = (decimal)h.Area;
                    }
                }
                else
                {
                    LogManager.Log<GetCycleDetailsRequestHandler>(new Exception("Unable to find house with id:"+c.HouseGuid));
                }

                SupplierData supplier;
                // A cycle without a supplier Guid is left as it is and not logged; only a Guid
                // missing from the dictionary is logged.
                if (c.CompostSupplierGuid != null && suppliers.TryGetValue(c.CompostSupplierGuid.Value, out supplier))
                {
                    c.CompostSupplierName = supplier.Name;
                }
                else if (c.CompostSupplierGuid != null)
                {
                    LogManager.Log<GetCycleDetailsRequestHandler>(new Exception("Unable to find supplier with id:" + c.CompostSupplierGuid));
                }

                if (flushes != null && flushes.Contains(c.Guid)) 
                {
                    // flushGroup is included in the logged message to show whether the code got
                    // past the setup and reached the grouping loop.
                    var flushGroup = false;
                    try
                    {
                        var productFlushes = flushes[c.Guid].OrderBy(f => f.Flush);
                        var flushInfo = new List<FlushInfo>();
                        FlushInfo currentFlushInfo = null;
                        flushGroup = true;
                        foreach (var productFlush in productFlushes)
                        {
                            // Rows are sorted by flush, so a new FlushInfo starts each time the
                            // flush number changes; rows for flushes 1, 1 and 2 give two entries.
                            if (currentFlushInfo == null || productFlush.Flush != currentFlushInfo.Order)
                            {
                                currentFlushInfo = new FlushInfo{Order = productFlush.Flush};
                                flushInfo.Add(currentFlushInfo);
                            }
                            // Weight and picking cost are per-unit audit figures times quantity;
                            // for example, 3 units of weight 0.5 add 1.5.
                            currentFlushInfo.Weight += (productFlush.ProductWeight * productFlush.Quantity);
                            currentFlushInfo.PickingCost += productFlush.ProductPickingPrice * productFlush.Quantity;
                            Tuple<decimal,decimal> valuesByCency;
                            // SaleValues is keyed by currency, with a null product currency
                            // falling back to FarmConfiguration.Currency; Item1 accumulates weight
                            // and Item2 accumulates price times quantity.
                            if (!currentFlushInfo.SaleValues.TryGetValue(productFlush.ProductPriceCurrency ?? FarmConfiguration.Currency, out valuesByCency))
                            {
                                valuesByCency = new Tuple<decimal, decimal>(0,0);
                            }

                            currentFlushInfo.SaleValues[productFlush.ProductPriceCurrency ?? FarmConfiguration.Currency] = new Tuple<decimal, decimal>(valuesByCency.Item1 + (productFlush.ProductWeight*productFlush.Quantity), valuesByCency.Item2 + (productFlush.ProductPrice*productFlush.Quantity));
                        }
                        c.Flushes = flushInfo;
                        // Cycle totals are rolled up from the finished flush entries: picking cost
                        // is summed, and each currency's weight and value are passed to
                        // AddSaleValue.
                        foreach (var fl in flushInfo)
                        {
                            c.PickingCost += fl.PickingCost;
                            foreach (var saleValue in fl.SaleValues)
                            {
                                c.AddSaleValue(saleValue.Key, saleValue.Value.Item1, saleValue.Value.Item2);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // The error is logged with the house and cycle Guids and the flag, and the
                        // row is still returned with whatever was set before the failure.
                        LogManager.Log<GetCycleDetailsRequestHandler>(new Exception(string.Format("Failed processing flushes. House: {0} Cycle:{1} Flushes:{2}", c.HouseGuid, c.Guid, flushGroup), x));
                    }
                }
            };
        }
    }

    /// <summary>
    /// Row shape for the flush product query, with one instance per combination of cycle, flush,
    /// product and audited price values.
    /// </summary>
    public class CycleFlushProduct
    {
        public Guid HouseCycleGuid { get; set; }

        public int Flush { get; set; }

        public Guid ProductGuid { get; set; }

        public decimal Quantity { get; set; }

        public decimal ProductWeight { get; set; }

        public decimal ProductPickingPrice { get; set; }

        public decimal ProductPrice { get; set; }

        public string ProductPriceCurrency { get; set; }
    }

    public class GetCyclesResponse : Response
    {
        public List<HouseCycle> Cycles { get; set; }
    }
}
