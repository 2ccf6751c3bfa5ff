/*
 * Describes a growing house on one date within a cycle and derives yield ratios from it. The day's
 * weight, the flush weight and the cycle weight are each divided by area or by compost weight.
 * Every ratio returns 0 when its divisor is zero or negative rather than dividing. DayOfCycle
 * counts whole days since filling.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
    public class HouseStats
    {
        public Guid Guid { get; set; }

        public Guid CycleGuid { get; set; }

        public DateTime Date { get; set; }

        public string Name { get; set; }

        public decimal CompostWeight { get; set; }

        public decimal Area { get; set; }

        public decimal Weight { get; set; }

        public int Flush { get; set; }

        public DateTime FillDate { get; set; }

        public Guid TotalGuid { get; set; }

        public int DayOfFlush { get; set; }

        public decimal FlushWeight { get; set; }

        public decimal WeightOfCycle { get; set; }

        public decimal WeightPerArea
        {
            get
            {
                // Example: a Weight of 500 over an Area of 250 gives 2. Each ratio below repeats
                // the same guard against a non-positive divisor.
                if (this.Area > 0)
                {
                    return this.Weight / this.Area;
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal WeightPerCompost
        {
            get
            {
                if (this.CompostWeight > 0)
                {
                    // Example: a Weight of 300 over a CompostWeight of 1000 gives 0.3.
                    return this.Weight / this.CompostWeight;
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal FlushWeightPerArea
        {
            get
            {
                if (this.Area > 0)
                {
                    return this.FlushWeight / this.Area;
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal FlushWeightPerCompost
        {
            get
            {
                if (this.CompostWeight > 0)
                {
                    return this.FlushWeight / this.CompostWeight;
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal CycleWeightPerArea
        {
            get
            {
                if (this.Area > 0)
                {
                    return this.WeightOfCycle / this.Area;
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal CycleWeightPerCompost
        {
            get
            {
                if (this.CompostWeight > 0)
                {
                    return this.WeightOfCycle / this.CompostWeight;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int DayOfCycle
        {
            get
            {
                // TotalDays is truncated toward zero, so 3.9 days gives 3. A Date half a day
                // before FillDate gives 0, and one further before gives a negative day.
                return (int)(Date - FillDate).TotalDays;
            }
        }
    }
}
