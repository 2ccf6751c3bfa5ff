/*
 * Lists contacts and routes the list's actions. Add and update navigate to separate screens, while
 * delete sends a request directly. The whole list reloads whenever a ContactAdded, ContactUpdated
 * or ContactRemoved event arrives, so changes made on those screens appear here without this
 * controller tracking them itself. Subscriptions and view callbacks are set in AfterViewCreate and
 * removed in BeforeViewDestroy.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class ContactsController : Controller<IContactsView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator aggregator;

        public ContactsController(IRequestDispatcher dispatcher,
                                  IEventAggregator aggregator)
        {
            if (dispatcher == null) throw new ArgumentNullException("dispatcher");
            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        public void Start()
        {
            View.Show();

            LoadContacts();
        }

        private void LoadContacts()
        {
            dispatcher.Execute<GetContactsRequest, GetContactsResponse>(
                new GetContactsRequest(true, true, true),
                (req, res, ex) =>
                {
                    // Skips the update if the view has closed or no response came back; the
                    // exception argument is not inspected.
                    if (!IsViewAssigned || res == null) return;

                    View.Show(res.Contacts);
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.AddContact = AddContact;
            View.DeleteContact = DeleteContact;
            View.UpdateContact = UpdateContact;

            // None of the three handlers reads its event's content; each one just reloads the
            // whole list.
            aggregator.Subscribe<ContactUpdated>(HandleContactUpdated);
            aggregator.Subscribe<ContactRemoved>(HandleContactDeleted);
            aggregator.Subscribe<ContactAdded>(HandleContactAdded);
        }

        private void HandleContactAdded(ContactAdded obj)
        {
            LoadContacts();
        }

        private void HandleContactUpdated(ContactUpdated args)
        {
            LoadContacts();
        }

        private void HandleContactDeleted(ContactRemoved args)
        {
            LoadContacts();
        }

        void UpdateContact(ContactData obj)
        {
            // The contact's Guid is formatted into the route as its guid parameter.
            Navigator.Go("Stock/UpdateContact/Start?guid={0}", obj.Guid);
        }

        void AddContact()
        {
            Navigator.Go("Stock/AddContact/Start");
        }

        void DeleteContact(ContactData contact)
        {
            // Nothing is done with the reply. The list refreshes only through the ContactRemoved
            // subscription, if that event is raised for this delete.
            dispatcher.Execute<DeleteContactRequest, DeleteContactResponse>(
                new DeleteContactRequest(contact),
                (req, res, ex) =>
                {

                });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.AddContact = null;
            View.DeleteContact = null;
            View.UpdateContact = null;

            // Each Unsubscribe passes the same method given to Subscribe so the matching handler
            // is removed.
            aggregator.Unsubscribe<ContactUpdated>(HandleContactUpdated);
            aggregator.Unsubscribe<ContactRemoved>(HandleContactDeleted);
            aggregator.Unsubscribe<ContactAdded>(HandleContactAdded);
        }
    }
}
