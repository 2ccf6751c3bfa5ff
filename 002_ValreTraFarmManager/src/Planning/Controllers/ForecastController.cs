/*
 * Runs the forecast screen. Start requests the product types and contacts and then shows the view.
 * After that, the view drives the work through three callbacks set in AfterViewCreate: loading
 * house totals and customer forecasts for a date range, submitting a range, and saving one
 * customer's forecast weight. Replies that come back after the view has gone, or with an error,
 * are dropped. The submit and save calls ignore their replies entirely, so the screen is not
 * reloaded after them.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.Planning.Views;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Controllers
{
    /// <summary>
    /// House estimates next to the customers' forecasts for a date range; customer forecasts are
    /// saved as they are edited and the range can be submitted to the server.
    /// </summary>
    public class ForecastController : Controller<IForecastView>
    {
        private readonly IRequestDispatcher dispatcher;

        public ForecastController(IRequestDispatcher dispatcher)
        {
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// The product types and customers are asked for before the view is shown, so their
        /// replies reach the view before the first load's.
        /// </summary>
        public void Start()
        {
            // View is read into a local before the requests go out. The callbacks read View again
            // and return early when it is no longer assigned.
            var view = View;

            // Only product types of the Product kind are asked for.
            dispatcher.Execute<GetProductTypesRequest, GetProductTypesResponse>(new GetProductTypesRequest(ProductTypeType.Product), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                View.Setup(res.ProductTypes);
            });

            dispatcher.Execute<GetContactsRequest, GetContactsResponse>(new GetContactsRequest(null, true, true), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                View.Setup(res.Contacts);
            });

            // The view is shown only after both setup requests have been sent.
            view.Show();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            // Load is called by the view for each range it needs. Nothing here remembers the last
            // range.
            View.Load = Load;
            View.SubmitAction = Submit;
            View.UpdateCustomerForecastAction = UpdateCustomerForecast;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.Load = null;
            View.SubmitAction = null;
            View.UpdateCustomerForecastAction = null;
        }

        private void Load(DateTime fromDate, DateTime toDate)
        {
            // The dates are passed through unchanged; the range is whatever the view chose.
            dispatcher.Execute<GetForecastRequest, GetForecastResponse>(new GetForecastRequest { FromDate = fromDate, ToDate = toDate }, (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                // Totals and customer forecasts come back in one reply, so both parts of the view
                // update together.
                View.Show(res.Totals, res.ContactForecasts);
            });
        }

        private void Submit(DateTime fromDate, DateTime toDate)
        {
            // The reply and any error are ignored, so a failed submit leaves no trace on screen.
            dispatcher.Execute<SubmitForecastRequest, SubmitForecastResponse>(new SubmitForecastRequest { FromDate = fromDate, ToDate = toDate }, (req, res, ex) => { });
        }

        private void UpdateCustomerForecast(DateTime date, Guid customer, string type, decimal weight)
        {
            // Each edited value is saved as its own request, keyed by date, customer and type. Its
            // result and any failure are ignored.
            dispatcher.Execute<SaveCustomerForecastRequest, SaveCustomerForecastResponse>(new SaveCustomerForecastRequest { Date = date, Customer = customer, Type = type, Weight = weight }, (req, res, ex) => { });
        }
    }
}
