/*
 * Presents one house cycle with derived figures for display. It keeps sales totals per currency in
 * a private list that AddSaleValue fills, merging repeated currencies, and a public Currencies
 * list of each distinct currency in first-seen order. The SaleValue* properties walk that list and
 * render one ratio for each currency with a positive value. When exactly one currency contributes
 * they return a bare N3 number; otherwise they return a space-led string of symbol-prefixed
 * amounts. FillRate and the PickingCost* properties return 0 instead of dividing when their inputs
 * are not positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class HouseCycle
    {
        /// <summary>
        /// Both sales lists start empty, so AddSaleValue and the display properties can use them at
        /// once; Flushes is not set here.
        /// </summary>
        public HouseCycle()
        {
            this.SalesValues = new List<Tuple<string, decimal, decimal>>();
            this.Currencies = new List<string>();
        }

        public Guid Guid { get; set; }
        public Guid HouseGuid { get; set; }
        public string HouseName { get; set; }
        public DateTime FillDate { get; set; }
        public decimal FillArea { get; set; }
        public decimal FillWeight { get; set; }
        public decimal Yield { get; set; }
        public int DaysPicked { get; set; }
        public DateTime? EndDate { get; set; }
        public List<FlushInfo> Flushes { get; set; }
        public Guid? CompostSupplierGuid { get; set; }
        public string CompostSupplierName { get; set; }
        public decimal Moisture { get; set; }

        public decimal FillRate
        {
            get
            {
                // The negated comparisons make zero and negative values both return 0. Example:
                // FillWeight 20 and FillArea 100 give 20 * 1000 / 100 = 200.
                if (!(this.FillArea > 0) || !(this.FillWeight > 0))
                {
                    return 0;
                }

                return this.FillWeight * 1000m / this.FillArea;
            }
        }

        public decimal PickingCost { get; set; }
        public decimal PickingCostPerWeight
        {
            get
            {
                // A zero or negative cost or yield returns 0 rather than a ratio.
                if (!(this.PickingCost > 0) || !(this.Yield > 0))
                {
                    return 0;
                }

                return this.PickingCost / this.Yield;
            }
        }

        /// <summary>
        /// Tuples are immutable, so a repeated currency is merged: the old weight and value are
        /// added in, the old tuple is removed and a new one is appended, which moves the merged
        /// entry to the end of the list. Example: ("EUR", 10, 50) then ("EUR", 5, 25) leave one
        /// tuple ("EUR", 15, 75). Currencies are matched with case-sensitive string equality.
        /// </summary>
        public void AddSaleValue(string c, decimal weight, decimal value)
        {
            var existing = this.SalesValues.FirstOrDefault(sv => sv.Item1 == c);
            if (existing != null)
            {
                weight += existing.Item2;
                value += existing.Item3;
                this.SalesValues.Remove(existing);
            }

            this.SalesValues.Add(new Tuple<string, decimal, decimal>(c, weight, value));

            // Keeps Currencies free of duplicates while preserving first-seen order.
            if(!Currencies.Contains(c))
            {
                Currencies.Add(c);
            }
        }

        /// <summary>
        /// Private list of (currency, weight, value) totals; only AddSaleValue writes it.
        /// </summary>
        List<Tuple<string, decimal, decimal>> SalesValues { get; set; }
        public List<string> Currencies { get; private set; }
        public string SaleValuePerWeightKg
        {
            get
            {
                // The guard tests the cycle Yield, but the division below uses each entry's own
                // weight.
                if (this.Yield == 0)
                {
                    return "0";
                }

                var count = 0;
                var val = 0m;
                var sb = new StringBuilder();

                foreach (var sv in this.SalesValues)
                {
                    if (sv.Item3 > 0 && sv.Item2.ToKg() != 0)
                    {
                        // A currency whose weight is zero while its value is positive is skipped
                        // here.
                        val = sv.Item3 / sv.Item2.ToKg();
                        count++;
                        sb.Append($" {Common.Service.Currencies.GetSymbol(sv.Item1)}{val:N3}");
                    }
                }

                // val still holds the last computed ratio, so with one contributing currency it is
                // returned as a plain N3 number with no symbol. With no contributing currency the
                // builder is empty and the result is an empty string, not "0". Example: one entry
                // of value 75 whose converted weight is 15 returns 5 in N3 format.
                if (count == 1 && val > 0)
                {
                    return val.ToString("N3");
                }

                return sb.ToString();
            }
        }

        public string SaleValuePerWeightLb
        {
            get
            {
                if (this.Yield == 0)
                {
                    return "0";
                }

                var count = 0;
                var val = 0m;
                var sb = new StringBuilder();

                foreach (var sv in this.SalesValues)
                {
                    // Follows the kilogram version, except that ToLb converts each entry's weight.
                    if (sv.Item3 > 0 && sv.Item2.ToLb() != 0)
                    {
                        val = sv.Item3 / sv.Item2.ToLb();
                        count++;
                        sb.Append($" {Common.Service.Currencies.GetSymbol(sv.Item1)}{val:N3}");
                    }
                }

                if (count == 1 && val > 0)
                {
                    return val.ToString("N3");
                }

                return sb.ToString();
            }
        }

        public string SaleValue
        {
            get
            {
                if (this.Yield == 0)
                {
                    return "0";
                }

                var count = 0;
                var val = 0m;
                var sb = new StringBuilder();

                foreach (var sv in this.SalesValues)
                {
                    // Returns each currency's summed value itself, without any division.
                    if (sv.Item3 > 0)
                    {
                        val = sv.Item3;
                        count++;
                        sb.Append($" {Common.Service.Currencies.GetSymbol(sv.Item1)}{val:N3}");
                    }
                }

                if (count == 1 && val > 0)
                {
                    return val.ToString("N3");
                }

                return sb.ToString();
            }
        }

        public decimal PickingCostPerWeightKg
        {
            get
            {
                if (!(this.PickingCost > 0) || !(this.Yield > 0))
                {
                    return 0;
                }

                // The guard checks Yield before conversion; the divisor is the converted yield.
                return this.PickingCost / this.Yield.ToKg();
            }
        }

        public decimal PickingCostPerWeightLb
        {
            get
            {
                if (!(this.PickingCost > 0) || !(this.Yield > 0))
                {
                    return 0;
                }

                return this.PickingCost / this.Yield.ToLb();
            }
        }

        /// <summary>
        /// Typed object although every path returns a string. Only a zero FillArea is guarded
        /// against; each positive value is divided by FillArea, so 300 over 100 gives 3.
        /// </summary>
        public object SaleValuePerMeter
        {
            get
            {
                if (this.Yield == 0 || this.FillArea == 0)
                {
                    return "0";
                }

                int count = 0;
                var val = 0m;

                var sb = new StringBuilder();

                foreach (var sv in this.SalesValues)
                {
                    if (sv.Item3 > 0)
                    {
                        val = sv.Item3 / this.FillArea;
                        count++;
                        sb.Append($" {Common.Service.Currencies.GetSymbol(sv.Item1)}{val:N3}");
                    }
                }

                if (count == 1 && val > 0)
                {
                    return val.ToString("N3");
                }

                return sb.ToString();
            }
        }

        public object SaleValuePerTonne
        {
            get
            {
                // Matches SaleValuePerMeter but divides by FillWeight, guarded only against zero.
                if (this.Yield == 0 || this.FillWeight == 0)
                {
                    return "0";
                }

                int count = 0;
                var val = 0m;

                var sb = new StringBuilder();

                foreach (var sv in this.SalesValues)
                {
                    if (sv.Item3 > 0)
                    {
                        val = sv.Item3 / this.FillWeight;
                        count++;
                        sb.Append($" {Common.Service.Currencies.GetSymbol(sv.Item1)}{val:N3}");
                    }
                }

                if (count == 1 && val > 0)
                {
                    return val.ToString("N3");
                }

                return sb.ToString();
            }
        }
    }
}
