/*
 * Names the day shown on the picking overview kiosk; Date is set only by the constructor.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingOverviewKioskDataRequest : Request
    {
        public DateTime Date { get; }

        public GetPickingOverviewKioskDataRequest(DateTime date)
        {
            this.Date = date;
        }
    }
}
