/*
 * One customer's forecast weight for a date and category; the handler updates the matching
 * ContactForecast row or inserts one, and SyncDirection returns Up.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service
{
    public class SaveCustomerForecastRequest : Request
    {
        public Guid Customer { get; set; }

        public DateTime Date { get; set; }

        public string Type { get; set; }
        public decimal Weight { get; set; }

        public override SyncDirection? SyncDirection
        {
            get { return ValreTra.FarmManager.Sync.SyncDirection.Up; }
        }
    }
}
