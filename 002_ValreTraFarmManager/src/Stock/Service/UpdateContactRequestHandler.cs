/*
 * Saves an edited contact. It updates the contact's row and tracks a Contact change, saves its
 * product rows through SaveProducts, and deactivates the listed products. It then clears the
 * Contact and ContactProduct cache entries and publishes ContactUpdated with the contact.
 */
using System;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateContactRequestHandler : ContactHandler<UpdateContactRequest, UpdateContactResponse>
    {
        private readonly IEventAggregator aggregator;
        private readonly ICache cache;

        public UpdateContactRequestHandler(IDatabase database, IChangeTracker tracker, IEventAggregator aggregator, ICache cache) : base(database, tracker)
        {
            ReadOnly = false;
            this.aggregator = aggregator;
            this.cache = cache;
        }

        public override UpdateContactResponse Handle(UpdateContactRequest request)
        {
            var con = request.Contact;
            Database.Update(con);
            // No Priority is set on this change, unlike the product changes, so it keeps the
            // Change default.
            var change = new Change();
            change.ChangeType = ChangeType.Update;
            change.TableName = "Contact";
            change.Changes.Add("CON_GUID", request.Contact.Guid);
            change.Changes.Add("CON_REF", request.Contact.Reference);
            change.Changes.Add("CON_NAME", request.Contact.Name);
            change.Changes.Add("CON_CURRENCY", request.Contact.Currency);
            change.Changes.Add("CON_EMAIL", request.Contact.Email);
            tracker.Track(change);

            SaveProducts(con);

            // Removal is a soft delete: Active becomes false, and only the key and that flag are
            // synced. Rows with an empty Guid were never stored, so they are skipped.
            if (request.ProductsToRemove != null)
            {
                foreach (var cp in request.ProductsToRemove)
                {
                    if (cp.Guid != Guid.Empty)
                    {
                        cp.Active = false;
                        Database.Update(cp);
                        change = new Change();
                        change.ChangeType = ChangeType.Update;
                        change.TableName = "ContactProduct";
                        change.Changes.Add("CPR_GUID", cp.Guid);
                        change.Changes.Add("CPR_ACTIVE", cp.Active);
                        tracker.Track(change);
                    }
                }
            }

            // The cache entries are removed before the event is published, so a subscriber that
            // reads through the cache does not get the old contact.
            cache.Remove("Contact");
            cache.Remove("ContactProduct");
            aggregator.Publish(new ContactUpdated(request.Contact));

            return new UpdateContactResponse();
        }
    }
}
