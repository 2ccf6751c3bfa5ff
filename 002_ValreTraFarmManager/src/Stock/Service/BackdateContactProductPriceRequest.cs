/*
 * Request that carries a contact Guid and a start day, both fixed at construction.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Infrastructure;
using System;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class BackdateContactProductPriceRequest : Request
    {
        public BackdateContactProductPriceRequest(Guid contactGuid, DateTime fromDate)
        {
            ContactGuid = contactGuid;
            // .Date drops the time, so 14:30 on a day becomes 00:00 of that same day.
            FromDate = fromDate.Date;
        }

        public Guid ContactGuid { get; }

        public DateTime FromDate { get; }

    }
}
