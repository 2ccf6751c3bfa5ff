/*
 * Lets the user create a contact. Start fetches active products and hands them to the view, and
 * the view's Add callback sends the new contact through the request dispatcher. The Add delegate
 * is set in AfterViewCreate and cleared in BeforeViewDestroy, so the view can call back into the
 * controller only while it exists. After a successful save the view closes; after a failure a
 * toast is shown.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class AddContactController : Controller<IAddContactView>
    {
        private readonly IRequestDispatcher dispatcher;

        public AddContactController(IRequestDispatcher dispatcher)
        {
            // Fails at construction because every request in this controller goes through the
            // dispatcher.
            if (dispatcher == null) throw new ArgumentNullException("dispatcher");
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            dispatcher.Execute<GetProductsRequest, GetProductsResponse>(
                new GetProductsRequest
                {
                    ActiveOnly = true,
                },
                (req, res, ex) =>
                {
                    // Only the response is checked here, not the exception; a null response shows
                    // nothing.
                    if (res != null)
                        View.Show(res.Products);
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.Add = Add;
        }

        void Add(ContactData contact)
        {
            dispatcher.Execute<AddContactRequest, AddContactResponse>(new AddContactRequest(contact),
                (req, res, ex) =>
                {
                    // A failed add is told; the view may already be gone by then.
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Contact was not saved");
                    else if (IsViewAssigned) View.Close();
                });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            // Clearing the delegate drops the view's reference back to this controller once the
            // view is torn down.
            View.Add = null;
        }

    }
}
