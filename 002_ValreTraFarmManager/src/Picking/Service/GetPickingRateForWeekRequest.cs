/*
 * Names the first day of the seven-day window; the handler covers FromDate to six days later,
 * ignoring time of day.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingRateForWeekRequest : Request
    {
        public DateTime FromDate { get; private set; }

        public GetPickingRateForWeekRequest(DateTime date)
        {
            this.FromDate = date;
        }
    }
}
