/*
 * Payload of the Forecast message: the farm Guid and the date parts of the range.
 */
using System;

namespace ValreTra.FarmManager.Planning.Service
{
    class SubmitGrowerForecastRequest
    {
        public Guid Farm { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
