/*
 * Holds one contact's forecast weight for a date and category, as read and written by the forecast
 * handlers.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Planning.Data
{
    public class ContactForecast
    {
        public Guid Guid { get; set; }

        public Guid ContactGuid { get; set; }

        public DateTime Date { get; set; }

        public Guid? ProductGuid { get; set; }

        public string Type { get; set; }

        public decimal Weight { get; set; }

        /// <summary>
        /// No column; set from the loaded contacts, else null.
        /// </summary>
        [Ignore]
        public ContactData Contact { get; set; }
        
    }
}
