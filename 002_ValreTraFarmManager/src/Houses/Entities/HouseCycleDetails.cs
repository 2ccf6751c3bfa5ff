/*
 * Bundles one cycle's stored record with its flushes, product and category totals, and picker
 * totals as (text, Guid, decimal, per-product list) tuples. It also holds the house name and named
 * daily series of (date, double) points. It has no logic and initializes no list.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class HouseCycleDetails
    {
        public Data.HouseCycleData Cycle { get; set; }
        public List<Flush> Flushes { get; set; }
        public List<ProductTotal> Products { get; set; }
        public List<ProductTotal> Categories { get; set; }
        public List<Tuple<string, Guid, decimal, List<PickerProductTotal>>> PickerTotals { get; set; }
        public List<Tuple<string, Guid, decimal, List<PickerProductTotal>>> PickerCategoryTotals { get; set; }
        public string HouseName { get; set; }
        public List<Tuple<string, List<Tuple<DateTime, double>>>> DailyTotals { get; set; }
        public List<Tuple<string, List<Tuple<DateTime, double>>>> DailyProductTotals { get; set; }
    }
}
