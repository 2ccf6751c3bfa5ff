/*
 * Selects one picker's time rows between two dates. All three values are fixed at construction.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetTimeRequest : Request
    {
        public GetTimeRequest(Guid pickerGuid, DateTime fromDate, DateTime toDate)
        {
            PickerGuid = pickerGuid;
            FromDate = fromDate;
            ToDate = toDate;
        }

        public Guid PickerGuid { get; private set; }

        public DateTime FromDate { get; private set; }

        public DateTime ToDate { get; private set; }
    }
}
