/*
 * Holds flush and per-picker yield figures and turns per-currency sale totals into display
 * strings. FlushInfo keeps a map from currency key to a weight and value pair. Each of its sale
 * value members walks that map, skips entries without a positive value, and returns either one
 * bare number or a space-prefixed list with currency symbols. Flush extends FlushInfo with
 * product, category and picker totals. PickerFlushYieldInformation sums category weights
 * separately for a date and for a flush through its Add methods. Its Get methods turn those sums
 * into percentages of DateYield or FlushYield as they stand at call time, so those totals need
 * setting before the percentages are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class FlushInfo
    {
        public FlushInfo()
        {
            // SaleValues has only a getter, so this is the only place the map is created and
            // callers fill it in place. Item1 of each tuple is the weight that the per-weight
            // members convert, and Item2 is the sale value.
            SaleValues=new Dictionary<string, Tuple<decimal, decimal>>();
        }

        public int Order { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public decimal Weight { get; set; }

        public decimal PickingCost { get; set; }

        /// <summary>
        /// Zero or negative weight yields 0 instead of dividing; for example, a cost of 50 over a
        /// weight of 200 gives 0.25.
        /// </summary>
        public decimal PickingCostPerWeight { get { return Weight>0?PickingCost/Weight:0; } }

        public Dictionary<string, Tuple<decimal, decimal>> SaleValues { get; }

        /// <summary>
        /// With exactly one currency holding a positive value, returns that value alone with three
        /// decimals and no symbol, such as "12.500". With two or more, each entry adds a space, its
        /// currency symbol and its value, such as " symbol12.500 symbol3.000". With none, it
        /// returns an empty string.
        /// </summary>
        public String SaleValue { get {
                var count=0;
                var value=0m;
                StringBuilder sb=new StringBuilder();
                foreach ( var sv in SaleValues ) {
                    if ( sv.Value.Item2>0 ) {
                        // value ends as the last positive entry, which is the only such entry
                        // whenever count is 1.
                        value=sv.Value.Item2;
                        count++;

                        sb.Append(string.Format(" {1}{0:N3}", value, Currencies.GetSymbol(sv.Key)));
                    }
                }

                if ( count==1 && value>0 )
                    return value.ToString("N3");

                return sb.ToString();
            } }

        /// <summary>
        /// Divides each value by its weight converted with ToKg, and an entry counts only if both
        /// its weight and its value are positive. One such entry returns the bare number; several
        /// return the symbol-prefixed list.
        /// </summary>
        public string SaleValuePerWeightKg { get {
                StringBuilder sb=new StringBuilder();

                var count=0;
                var value=0m;
                foreach ( var sv in SaleValues ) {
                    if ( sv.Value.Item1>0 && sv.Value.Item2>0 ) {
                        var product=sv.Value.Item2/sv.Value.Item1.ToKg();
                        count++;
                        value=product;
                        sb.Append(string.Format(" {1}{0:N3}", product, Currencies.GetSymbol(sv.Key)));
                    }
                }

                if ( count==1 && value>0 )
                    return value.ToString("N3");

                return sb.ToString();
            } }

        /// <summary>
        /// Same as SaleValuePerWeightKg except that the weight is converted with ToLb.
        /// </summary>
        public string SaleValuePerWeightLb { get {
                StringBuilder sb=new StringBuilder();

                var count=0;
                var value=0m;
                foreach ( var sv in SaleValues ) {
                    if ( sv.Value.Item1>0 && sv.Value.Item2>0 ) {
                        var product=sv.Value.Item2/sv.Value.Item1.ToLb();
                        count++;
                        value=product;
                        sb.Append(string.Format(" {1}{0:N3}", product, Currencies.GetSymbol(sv.Key)));
                    }
                }

                if ( count==1 && value>0 )
                    return value.ToString("N3");

                return sb.ToString();
            } }

        /// <summary>
        /// A zero area returns an empty string before any division. For example, a single value of
        /// 900 over an area of 300 returns "3.000".
        /// </summary>
        public string SaleValuePerMeter(decimal area)
        {
            if ( area==0 )
                return string.Empty;

            var sb=new StringBuilder();

            var count=0;
            var value=0m;
            foreach ( var sv in SaleValues ) {
                if ( sv.Value.Item2>0 ) {
                    var product=( sv.Value.Item2/area );
                    sb.Append(string.Format(" {1}{0:N3}", ( sv.Value.Item2/area ), Currencies.GetSymbol(sv.Key)));
                    count++;
                    value=product;
                }
            }

            if ( count==1 && value>0 )
                return value.ToString("N3");

            return sb.ToString();
        }

        /// <summary>
        /// Same shape as SaleValuePerMeter but divides by tonnes; a tonnes argument of zero gives
        /// an empty string.
        /// </summary>
        public string SaleValuePerTonne(decimal tonnes)
        {
            if ( tonnes==0 )
                return string.Empty;

            var count=0;
            var value=0m;
            StringBuilder sb=new StringBuilder();
            foreach ( var sv in SaleValues ) {
                if ( sv.Value.Item2>0 ) {
                    value=sv.Value.Item2/tonnes;
                    count++;
                    sb.Append(string.Format(" {1}{0:N3}", value, Currencies.GetSymbol(sv.Key)));
                }
            }

            if ( count==1 && value>0 )
                return value.ToString("N3");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Adds product, category and picker breakdowns and a target yield to the summary figures
    /// inherited from FlushInfo.
    /// </summary>
    public class Flush:FlushInfo
    {
        public List<ProductTotal> ProductTotals { get; set; }
        public List<ProductTotal> ProductCategoryTotals { get; set; }
        public List<Tuple<string, Guid, decimal, List<PickerProductTotal>>> PickerTotals { get; set; }
        public decimal TargetYield { get; set; }
        public List<Tuple<string, Guid, decimal, List<PickerProductTotal>>> PickerCategoryTotals { get; set; }
    }

    public class PickerFlushYieldInformation
    {
        /// <summary>
        /// Each lookup finds an existing CategoryYield by name so that repeated adds sum into one
        /// entry. The matching public list holds the same objects in first-added order.
        /// </summary>
        private readonly Dictionary<string, CategoryYield> flushlookup=new Dictionary<string, CategoryYield>();
        private readonly Dictionary<string, CategoryYield> datelookup=new Dictionary<string, CategoryYield>();

        public PickerFlushYieldInformation()
        {
            FlushCategoryYields=new List<CategoryYield>();
            DateCategoryYields=new List<CategoryYield>();
        }

        public Guid PickerGuid { get; set; }
        public string PickerSticker { get; set; }
        public string PickerName { get; set; }
        public decimal Area { get; set; }
        public decimal KgCompostPerMeter { get; set; }
        public decimal DateValue { get; set; }
        public decimal FlushValue { get; set; }
        public decimal DateYield { get; set; }
        public decimal FlushYield { get; set; }
        public decimal DateValuePerMeter { get { return Area>0?DateValue/Area:0; } }
        public decimal FlushValuePerMeter { get { return Area>0?FlushValue/Area:0; } }
        public decimal DateYieldPerMeter { get { return Area>0?DateYield/Area:0; } }
        public decimal FlushYieldPerMeter { get { return Area>0?FlushYield/Area:0; } }
        /// <summary>
        /// Divides the yield by KgCompostPerMeter times Area, over 100. With Area 100 and 90 per
        /// meter the divisor is 90, so a yield of 450 gives 5. If either factor is zero or below,
        /// the result is 0.
        /// </summary>
        public decimal DateYieldPerTonne { get { return KgCompostPerMeter>0&&Area>0?DateYield/((KgCompostPerMeter*Area)/100.0m):0; } }
        public decimal FlushYieldPerTonne { get { return KgCompostPerMeter>0&&Area>0?FlushYield/((KgCompostPerMeter*Area)/100.0m):0; } }

        public List<CategoryYield> FlushCategoryYields { get; private set; }
        public List<CategoryYield> DateCategoryYields { get; private set; }

        /// <summary>
        /// A blank or whitespace category is stored as "No Category". The first weight for a
        /// category creates the entry and later weights add to it, so 10 then 5 leaves 15.
        /// </summary>
        public void AddDateCategory(string category, decimal weight)
        {
            if ( string.IsNullOrWhiteSpace(category) )
                category="No Category";

            CategoryYield categoryYield;
            if ( !datelookup.TryGetValue(category, out categoryYield) ) {
                categoryYield=new CategoryYield();
                categoryYield.Category=category;
                categoryYield.Weight=weight;

                datelookup[category]=categoryYield;
                DateCategoryYields.Add(categoryYield);
            } else
                categoryYield.Weight+=weight;
        }

        /// <summary>
        /// Same as AddDateCategory but uses the flush lookup and list, so date totals and flush
        /// totals never mix.
        /// </summary>
        public void AddFlushCategory(string category, decimal weight)
        {
            if ( string.IsNullOrWhiteSpace(category) )
                category="No Category";

            CategoryYield categoryYield;
            if ( !flushlookup.TryGetValue(category, out categoryYield) ) {
                categoryYield=new CategoryYield();
                categoryYield.Category=category;
                categoryYield.Weight=weight;

                flushlookup[category]=categoryYield;
                FlushCategoryYields.Add(categoryYield);
            } else
                categoryYield.Weight+=weight;
        }

        /// <summary>
        /// Returns 0 for a category that was never added. Otherwise it returns the category weight
        /// as a percentage of DateYield through WeightExtensions.ToPercentage.
        /// </summary>
        public decimal GetDateCategory(string category)
        {
            if ( string.IsNullOrWhiteSpace(category) )
                category="No Category";

            CategoryYield categoryYield;
            if ( !datelookup.TryGetValue(category, out categoryYield) ) {
                return 0;
            } else
                return WeightExtensions.ToPercentage(categoryYield.Weight, DateYield);
        }

        /// <summary>
        /// Flush counterpart of GetDateCategory, measured against FlushYield.
        /// </summary>
        public decimal GetFlushCategory(string category)
        {
            if ( string.IsNullOrWhiteSpace(category) )
                category="No Category";

            CategoryYield categoryYield;
            if ( !flushlookup.TryGetValue(category, out categoryYield) ) {
                return 0;
            } else
                return WeightExtensions.ToPercentage(categoryYield.Weight, FlushYield);
        }
    }

    public class FlushYieldInformation
    {
        public Guid CycleGuid { get; set; }
        public Guid HouseGuid { get; set; }
        public int Flush { get; set; }
        public string HouseName { get; set; }
        public decimal FillArea { get; set; }
        public decimal FillWeight { get; set; }
        public int DayOfFlush { get; set; }
        public DateTime Date { get; set; }
        public decimal TargetYield { get; set; }
        public List<PickerFlushYieldInformation> PickerYield { get; set; }
        public ValreTra.FarmManager.Picking.Data.PickerData Supervisor { get; set; }

        public decimal TargetValuePerMeter { get; set; }
    }

    public class CategoryYield
    {
        public string Category { get; set; }

        public decimal Weight { get; set; }
    }

    /// <summary>
    /// Tags a ProductTotal with the number of the flush it belongs to.
    /// </summary>
    public class FlushProductTotal:ProductTotal
    {
        public int Flush { get; set; }
    }
}
