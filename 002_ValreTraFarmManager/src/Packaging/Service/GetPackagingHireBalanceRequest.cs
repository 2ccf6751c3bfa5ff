/*
 * Carries a contact GUID and a date range for a packaging hire balance query. The dates can be
 * changed after construction, but the contact cannot.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Packaging.Service
{
    public class GetPackagingHireBalanceRequest : Request
    {
        public GetPackagingHireBalanceRequest(Guid contact, DateTime fromDate, DateTime toDate)
        {
            Contact = contact;
            FromDate = fromDate;
            ToDate = toDate;
        }

        public Guid Contact { get; private set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
