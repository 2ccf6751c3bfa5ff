/*
 * Inserts a new contact for the current user's farm and records the insert for sync. The handler
 * stamps the contact with a fresh Guid, the user's FarmGuid and a currency, then inserts the row.
 * It then tracks one Contact change holding the column values, saves the product entries, drops
 * the cached Contact and ContactProduct entries and publishes ContactAdded. The request's
 * ContactData is changed in place, so the caller's object ends up carrying the new Guid and
 * FarmGuid.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Caching;

namespace ValreTra.FarmManager.Stock.Service
{
    public class AddContactRequest : Request
    {
        public ContactData Contact { get; private set; }

        public AddContactRequest(ContactData contact)
        {
            Contact = contact;
        }

        /// <summary>
        /// Marks this request with SyncDirection.Up, as the other add requests here do.
        /// </summary>
        public override SyncDirection? SyncDirection => ValreTra.FarmManager.Sync.SyncDirection.Up;
    }

    public class AddContactRequestHandler : ContactHandler<AddContactRequest, AddContactResponse>
    {
        readonly IUserService userService;
        readonly IEventAggregator aggregator;
        readonly ICache cache;

        public AddContactRequestHandler(IDatabase database, IUserService userService, IChangeTracker tracker, IEventAggregator aggregator, ICache cache) 
            : base(database, tracker)
        {
            // Only userService and aggregator are checked here; cache is stored as given.
            if (userService == null)
                throw new ArgumentNullException("userService");

            if(aggregator == null)
                throw new ArgumentNullException("aggregator");

            this.userService = userService;
            this.aggregator = aggregator;
            this.cache = cache;
            ReadOnly = false;
        }

        public override AddContactResponse Handle(AddContactRequest request)
        {
            var contact = request.Contact;
            // A new Guid is assigned on every call, so any Guid the caller set is replaced.
            contact.Guid = Guid.NewGuid();
            contact.FarmGuid = userService.User.FarmGuid;
            // A currency already set on the contact is kept; only a null one falls back to
            // FarmConfiguration.Currency.
            contact.Currency = contact.Currency ?? FarmConfiguration.Currency;

            Database.Insert(contact);         

            // The change lists each Contact column written, keyed by column name, so the tracked
            // insert carries the same values as the row just stored.
            var change = new Change { TableName = "Contact", Priority = ChangePriority.Normal, ChangeType = ChangeType.Insert };
            change.Changes["CON_GUID"] = contact.Guid;
            change.Changes["CON_FRM_GUID"] = contact.FarmGuid;
            change.Changes["CON_REF"] = contact.Reference;
            change.Changes["CON_CURRENCY"] = contact.Currency;
            change.Changes["CON_ACTIVE"] = contact.Active;
            change.Changes["CON_NAME"] = contact.Name;
            change.Changes["CON_EMAIL"] = contact.Email;
            change.Changes["CON_IS_SUPPLIER"] = contact.IsSupplier;
            change.Changes["CON_IS_CUSTOMER"] = contact.IsCustomer;
            change.Changes["CON_RESTRICT_PRODUCTS"] = contact.RestrictProducts;
            change.Changes["CON_SHOW_GRADES"] = contact.ShowGrades;
            tracker.Track(change);

            // SaveProducts runs after Guid and FarmGuid are set, so it sees the contact's final
            // identity.
            SaveProducts(contact);

            // Both keys are removed after the writes so later reads do not return entries cached
            // before this contact existed.
            cache.Remove("Contact");
            cache.Remove("ContactProduct");

            aggregator.Publish(new ContactAdded(contact));

            return new AddContactResponse();
        }
    }

    public class AddContactResponse : Response
    {
    }
}
