/*
 * Drives the stock transaction form in three modes: Start for a new dispatch, StartReceipt for a
 * new receipt, and StartUpdate for editing a stored transaction. Each mode shows the view, then
 * sends asynchronous requests for active products and contacts, plus a generated reference number
 * for new entries. Every callback checks IsViewAssigned first because the view may close before
 * the reply arrives. The view's Add, Update and Delete callbacks are wired in AfterViewCreate and
 * cleared in BeforeViewDestroy, along with a ContactAdded subscription that reloads the customer
 * list and selects the new contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class AddDispatchController : Controller<IAddDispatchView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator aggregator;
        private readonly IPermissionsService permissions;

        public AddDispatchController(IRequestDispatcher dispatcher, IEventAggregator aggregator, IPermissionsService permissions)
        {
            if (dispatcher == null) throw new ArgumentNullException("dispatcher");
            if (aggregator == null) throw new ArgumentNullException("aggregator");

            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
            this.permissions = permissions;
        }

        public void Start()
        {
            // The first Show argument is false here and true in StartReceipt. The second comes
            // from the Stock/ShowValue permission check, called with true as its second argument.
            View.Show(false, permissions.IsAllowed("Stock/ShowValue", true));

            dispatcher.Execute<GetProductsRequest, GetProductsResponse>(
                new GetProductsRequest
                {
                    ActiveOnly = true,
                },
                (req, res, ex) =>
                {
                    if (!IsViewAssigned || ex != null)
                        return;

                    // Products were requested with ActiveOnly, so any inactive product in the
                    // reply is thrown as an exception from the callback instead of being shown.
                    if (res.Products.Any(r => !r.Active))
                    {
                        throw new Exception("Inactive products");
                    }

                    View.SetProducts(res.Products);
                });


            // The completion action is empty because nothing in this mode waits for contacts to
            // load.
            LoadContacts(() =>
            {

            });

            // This request runs alongside the product and contact requests, and the replies can
            // come back in any order because each sets a separate part of the view.
            dispatcher.Execute<GenerateReferenceNumberRequest, GenerateReferenceNumberResponse>(
                new GenerateReferenceNumberRequest(),
                (req, res, ex) =>
                {
                    if (!IsViewAssigned || ex != null) return;
                    View.SetReference(res.Reference);
                });
        }

        public void StartReceipt()
        {
            View.Show(true, permissions.IsAllowed("Stock/ShowValue", true));

            dispatcher.Execute<GetProductsRequest, GetProductsResponse>(
                new GetProductsRequest
                {
                    ActiveOnly = true,
                },
                (req, res, ex) =>
                {

                    if (!IsViewAssigned || ex != null)
                        return;

                    if (res.Products.Any(r => !r.Active))
                    {
                        throw new Exception("Inactive products");
                    }

                    View.SetProducts(res.Products);
                });

            LoadContacts(() =>
                         {


                         });

            dispatcher.Execute<GenerateReferenceNumberRequest, GenerateReferenceNumberResponse>(
                   new GenerateReferenceNumberRequest(),
                   (req, res, ex) =>
                   {
                       // This variant also guards against a null response before reading
                       // Reference.
                       if (IsViewAssigned && ex == null && res != null) View.SetReference(res.Reference);
                   });
        }

        public void StartUpdate(Guid transactionGuid)
        {
            // Show takes no arguments here; the mode and the value-visibility flag are passed
            // later along with the loaded transaction.
            View.Show();

            dispatcher.Execute<GetProductsRequest, GetProductsResponse>(
                new GetProductsRequest
                {
                    ActiveOnly = true,
                },
                (req, res, ex) =>
                {
                    if (!IsViewAssigned || ex != null)
                        return;

                    if (res.Products.Any(r => !r.Active))
                    {
                        throw new Exception("Inactive products");
                    }

                    View.SetProducts(res.Products);
                });

            // The transaction is loaded only after the contact request completes, so when that
            // load succeeded the customer list is already set before the transaction is shown.
            LoadContacts(() =>
            {
                dispatcher.Execute<LoadStockTransactionRequest, LoadStockTransactionResponse>(
                new LoadStockTransactionRequest(transactionGuid),
                (req, res, ex) =>
                {
                    // A failed load or a missing transaction closes the form instead of leaving it
                    // empty. The inner check avoids closing a view that is already gone.
                    if (!IsViewAssigned || ex != null || res.Transaction == null)
                    {
                        if (IsViewAssigned) View.Close();
                        return;
                    }



                    View.Show(res.Transaction, permissions.IsAllowed("Stock/ShowValue", true));


                });
            });
        }

        private void LoadContacts(Action finished)
        {
            dispatcher.Execute<GetContactsRequest, GetContactsResponse>(
                new GetContactsRequest(null, true, true),
                (req, res, ex) =>
                {
                    // The finally block runs the continuation even when the view is gone or the
                    // request failed, so StartUpdate and ContactAdded always reach their follow-up
                    // step. Those continuations make their own view checks.
                    try
                    {
                        if (!IsViewAssigned || ex != null) return;
                        View.SetCustomers(res.Contacts);
                    }
                    finally
                    {
                        finished();
                    }
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();


            View.Add = Add;
            View.Update = Update;
            View.Delete = Delete;

            // ContactAdded is delivered on the UI thread because its handler ends by touching the
            // view.
            aggregator.Subscribe<ContactAdded>(ContactAdded, ThreadOption.UIThread);
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.Add = null;
            View.Update = null;
            View.Delete = null;

            // Unsubscribing stops the aggregator from calling this controller after its view is
            // gone.
            aggregator.Unsubscribe<ContactAdded>(ContactAdded);

        }

        private void ContactAdded(ContactAdded contactAdded)
        {
            // Contacts are reloaded first so the new contact is already in the list when it is
            // selected by its Guid.
            LoadContacts(() =>
                         {
                             if (!IsViewAssigned) return;

                             View.SetSelectedCustomer(contactAdded.Contact.Guid);
                         });
        
        }

        void Update(StockTransactionData transaction, List<StockTransactionDetailData> detailsToDelete, List<StockTransactionTotalData> totalsToDelete)
        {
            // The two lists carry the detail rows and totals removed during the edit, so the
            // update can delete them along with saving the transaction.
            dispatcher.Execute<UpdateStockTransactionRequest, UpdateStockTransactionResponse>(
                new UpdateStockTransactionRequest(transaction, detailsToDelete, totalsToDelete, SyncDirection.Up),
                (req, res, ex) =>
                {
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Stock transaction was not updated");
                });
        }

        void Delete(StockTransactionData transaction)
        {
            // The callback is empty, so both the result and any error of the delete are ignored.
            dispatcher.Execute<DeleteStockTransactionRequest, DeleteStockTransactionResponse>(
                new DeleteStockTransactionRequest(transaction),
                (req, res, ex) =>
                {

                });
        }

        void Add(StockTransactionData transaction)
        {
            dispatcher.Execute<AddStockTransactionRequest, AddStockTransactionResponse>(
                new AddStockTransactionRequest(transaction),
                (req, res, ex) =>
                {
                    // Only failures are reported; on success the form is left as it is.
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Stock transaction was not saved");
                });
        }
    }
}
