/*
 * Lets the user pick a customer and a date range, lists the transactions still pending an invoice,
 * and submits an invoice built from them. Start fetches the contact list for the view. The view
 * then calls Load and Raise through delegates that are set when it is created and cleared before
 * it is destroyed. A failed submission shows up only as a log entry and a toast.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class RaiseInvoiceController : Controller<IRaiseInvoiceView>
    {
        private readonly IRequestDispatcher dispatcher;

        public RaiseInvoiceController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            // The reply is shown only if the request succeeded.
            this.dispatcher.Execute<GetContactsRequest, GetContactsResponse>(new GetContactsRequest(false, true, true), (req, res, ex) => {
                if (ex == null)
                {
                    this.View.Show(res.Contacts);
                }
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            // The delegates are assigned rather than added, so each action has exactly one
            // handler, and setting them to null below detaches it.
            this.View.Load = Load;
            this.View.Raise = Raise;
        }

        private void Raise(Invoice invoice)
        {
            var request = new SubmitInvoicesRequest();
            request.Invoice = invoice;
            // A failed submit is logged and shown as a toast.
            this.dispatcher.Execute<SubmitInvoicesRequest, SubmitInvoicesResponse>(request, (a, b, ex) => {
                if (ex != null)
                {
                    LogManager.Log<RaiseInvoiceController>(ex);
                    ServiceLocator.Current.GetInstance<IHud>().ShowToast("Invoice was not raised");
                }
            });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            this.View.Load = null;
            this.View.Raise = null;
        }

        /// <summary>
        /// A new request is built on every call and nothing is kept between loads, so each result
        /// replaces what the view shows.
        /// </summary>
        private void Load(
            DateTime fromDate, 
            DateTime toDate, 
            ContactData customer)
        {
            var request = new LoadPendingInvoiceTransactionsRequest();
            request.Customer = customer;
            request.FromDate = fromDate;
            request.ToDate = toDate;
            this.dispatcher.Execute<LoadPendingInvoiceTransactionsRequest, LoadPendingInvoiceTransactionsResponse>(request, (req, res, ex) => {
                // Only a successful reply that reaches a still-assigned view is displayed, and a
                // failed load leaves the view unchanged.
                if (this.IsViewAssigned && ex == null)
                {
                    this.View.Show(res.Invoices);
                }
            });
        }
    }
}
