/*
 * Request for contacts; ActiveOnly defaults to true, and Suppliers and Customers default to null.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetContactsRequest : Request
    {
        public bool? Suppliers { get; private set; }
        public bool? Customers { get; private set; }
        /// <summary>
        /// When true, the handler returns only contacts whose Active flag is set.
        /// </summary>
        public bool ActiveOnly { get; private set; }

        public GetContactsRequest(bool? suppliers = null, bool? customers = null, bool activeOnly = true)
        {
            Suppliers = suppliers;
            Customers = customers;
            ActiveOnly = activeOnly;
        }
    }
}
