/*
 * Names the single day the dashboard statistics are gathered for; the handler uses only its date
 * part.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetDashboardDataRequest : Request
    {
        public GetDashboardDataRequest(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; private set; }
    }
}
