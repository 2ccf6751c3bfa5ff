/*
 * Carries a contact to save and the contact product rows to deactivate. Both are fixed at
 * construction, and the request is marked for upward sync.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateContactRequest : Request
    {
        public ContactData Contact { get; private set; }
        /// <summary>
        /// This list may be null, in which case the handler deactivates nothing. Rows with an empty
        /// Guid are skipped.
        /// </summary>
        public List<ContactProductData> ProductsToRemove { get; private set; }

        public UpdateContactRequest(ContactData data, List<ContactProductData> productsToRemove)
        {
            Contact = data;
            ProductsToRemove = productsToRemove;
        }

        public override SyncDirection? SyncDirection => global::ValreTra.FarmManager.Sync.SyncDirection.Up;
    }
}
