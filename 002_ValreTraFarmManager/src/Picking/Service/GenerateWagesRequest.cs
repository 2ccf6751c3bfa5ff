/*
 * Input for wage generation: an inclusive date range whose daily picking totals are summed per
 * picker.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GenerateWagesRequest : Request
    {
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

    }
}
