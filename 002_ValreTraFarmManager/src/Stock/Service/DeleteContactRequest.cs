/*
 * Request carrying the contact to deactivate; its sync direction is always Up, whatever contact it
 * holds.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class DeleteContactRequest : Request
    {
        public ContactData Contact { get; private set; }

        public DeleteContactRequest(ContactData contact)
        {
            // The handler reloads by this contact's Guid but publishes the object itself.
            Contact = contact;
        }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Up; }
        }
    }
}
