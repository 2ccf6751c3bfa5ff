/*
 * Deletes a contact softly: it reloads the contact by guid, marks it inactive, saves it and
 * records a change for syncing. Both contact cache entries are then cleared and a ContactRemoved
 * event is published, even when no stored contact was found.
 */
using System;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class DeleteContactRequestHandler : DatabaseRequestHandler<DeleteContactRequest, DeleteContactResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IEventAggregator aggregator;
        private readonly ICache cache;

        public DeleteContactRequestHandler(IDatabase database, IChangeTracker tracker, IEventAggregator aggregator, ICache cache)
            : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
            this.aggregator = aggregator;
            this.cache = cache;
        }

        public override DeleteContactResponse Handle(DeleteContactRequest request)
        {
            // make it inactive
            var contact = Database.Get<ContactData>(request.Contact.Guid);

            // A contact missing from the database is skipped, but the cache clearing and the event
            // below still run.
            if (contact != null)
            {
                contact.Active = false;

                Database.Update(contact);
                var change = new Change()
                {
                    TableName = "Contact",
                    ChangeType = ChangeType.Update,
                    Priority = ChangePriority.Normal
                };

                // The change lists only the key and the new active flag, not the whole row.
                change.Changes.Add("CON_GUID", contact.Guid);
                change.Changes.Add("CON_ACTIVE", contact.Active);
                tracker.Track(change);
            }
            // Both keys go because the cached contact list is built with its products attached, as
            // GetContactsRequestHandler shows.
            cache.Remove("Contact");
            cache.Remove("ContactProduct");
            aggregator.Publish(new ContactRemoved(request.Contact));
            return new DeleteContactResponse();
        }
    }
}
