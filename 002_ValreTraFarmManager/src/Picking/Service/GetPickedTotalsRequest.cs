/*
 * Requests picked totals over a date range; both dates are set only at construction, and the
 * handler compares just their date parts.
 */
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedTotalsRequest : ValreTra.FarmManager.Infrastructure.ServiceLayer.Request
    {
        public GetPickedTotalsRequest(DateTime fromDate, DateTime toDate)
        {
            FromDate = fromDate;
            ToDate = toDate;
        }

        public DateTime FromDate { get; private set; }

        public DateTime ToDate { get; private set; }

    }
}
