/*
 * Carries one row of a stock transaction query by customer, date and product. The day of week and
 * the weights in pounds and kilograms are derived from Date and Weight on each read.
 */
using System;

namespace ValreTra.FarmManager.Stock.Entities
{
    public class StockTransactionQueryDetail
    {
        public Guid CustomerGuid { get; set; }

        public string Customer { get; set; }

        public DateTime Date { get; set; }

        public Guid ProductGuid { get; set; }

        public string Product { get; set; }

        public DayOfWeek DayOfWeek
        {
            get
            {
                return Date.DayOfWeek;
            }
        }

        public int Quantity { get; set; }

        public decimal Weight { get; set; }

        /// <summary>
        /// Both conversions run from the same stored Weight each time they are read.
        /// </summary>
        public decimal WeightLb { get { return Weight.ToLb(); } }

        public decimal WeightKg { get { return Weight.ToKg(); } }

        public decimal Value { get; set; }

        public string Currency { get; set; }

        public string Category { get; set; }
    }
}
