/*
 * Request carrying a single DateTime for a week-times query.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetWeekTimesRequest : Request
    {
        public DateTime DateTime { get; set; }
    }
}
