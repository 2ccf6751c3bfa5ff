/*
 * Drives the contact editing view. Start shows the view and requests the contact with its
 * products, then fills the view when the response arrives. The save, delete and backdate delegates
 * are attached after the view is created and detached before it is destroyed, and each sends its
 * request through the dispatcher.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class UpdateContactController : Controller<IUpdateContactView>
    {
        private readonly IRequestDispatcher dispatcher;

        public UpdateContactController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Start(Guid guid)
        {
            View.Show();
            dispatcher.Execute<LoadContactRequest, LoadContactResponse>(new LoadContactRequest(guid), (req, res, ex) =>
            {
                // Skips filling the view when no view is assigned any more or no response came
                // back.
                if (!IsViewAssigned || res == null)
                    return;

                View.Show(res.Contact, res.Products);
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            View.SaveContact = Save;
            View.DeleteContact = DeleteContact;
            View.BackdatePrices = BackdatePrices;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            // Clearing the delegates stops the destroyed view from calling back into this
            // controller.
            View.SaveContact = null;
            View.DeleteContact = null;
            View.BackdatePrices = null;
        }

        private void DeleteContact(ContactData contact)
        {
            dispatcher.Execute<DeleteContactRequest, DeleteContactResponse>(new DeleteContactRequest(contact), (req, res, ex) =>
            {

            });
        }

        private void Save(ContactData contact, List<ContactProductData> productsToRemove)
        {
            dispatcher.Execute<UpdateContactRequest, UpdateContactResponse>(new UpdateContactRequest(contact, productsToRemove), (req, res, ex) =>
            {

            });
        }

        /// <summary>
        /// Sends an update with an empty removal list first. From that update's callback it then
        /// sends the backdate request, whatever the update's result was. The date is cut to
        /// midnight, so 14:30 on a day becomes 00:00 that day. The callback receives true only when
        /// the backdate request reported no exception.
        /// </summary>
        private void BackdatePrices(ContactData contact, DateTime date, Action<bool> callback)
        {
            var request = new UpdateContactRequest(contact, new List<ContactProductData>()); //an update must be called to ensure the contact is marked 'dirty'
            dispatcher.Execute<UpdateContactRequest, UpdateContactResponse>(request, (r, p, e) =>
            {
                dispatcher.Execute<BackdateContactProductPriceRequest, BackdateContactProductPriceResponse>(new BackdateContactProductPriceRequest(contact.Guid, date.Date), (req, res, ex) =>
                {
                    callback?.Invoke(ex == null);
                });
            });
        }
    }
}
