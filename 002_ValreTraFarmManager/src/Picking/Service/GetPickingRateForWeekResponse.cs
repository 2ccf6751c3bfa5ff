/*
 * PickingRates holds one row per picker, sorted by sticker; Days maps each of the seven dates to
 * its column index 0 to 6.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingRateForWeekResponse : Response
    {
        public List<PickingRateWeek> PickingRates { get; set; }
        public Dictionary<DateTime, int> Days { get; set; }
    }
}
