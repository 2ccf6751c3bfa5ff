/*
 * Computes a device's picking weight per hour from its total weight and the span between its start
 * and end times.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
    public class DeviceStats
    {
        private const decimal hour = 60;

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public decimal Weight { get; set; }

        public decimal WeightPerHour
        {
            get
            {
                var totalMinutes = Convert.ToDecimal((this.EndTime - this.StartTime).TotalMinutes);
                // Example: a weight of 30 over 90 minutes gives 30 / 90 * 60 = 20. A zero or
                // negative span, or a weight of zero or less, returns 0 instead of dividing.
                if (totalMinutes > 0 && this.Weight > 0)
                {
                    return this.Weight / totalMinutes * hour;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
