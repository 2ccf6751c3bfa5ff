/*
 * Shows per-house quantities for a date range on a view refreshed through AutoRefreshController.
 * The range is kept in fromDate and toDate. When Start or Refresh finds no stored range, the last
 * picked date is fetched and used as both ends; otherwise the stored range is reloaded. Each load
 * sends a house-quantities request and a sales-value password request, and the view's DateSelected
 * event feeds a new range into the same path.
 */
using System;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;
using IRequestDispatcher=ValreTra.FarmManager.Infrastructure.ServiceLayer.IRequestDispatcher;
using IEventAggregator = ValreTra.FarmManager.Infrastructure.Events.IEventAggregator;

namespace ValreTra.FarmManager.Houses.Controllers
{
    public class OverviewController : AutoRefreshController<IOverviewView>
    {
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Set on every LoadDateRecords call, even when the view is gone, so a later Start or
        /// Refresh reuses the last range instead of looking up the date again.
        /// </summary>
        private DateTime? fromDate;
        private DateTime? toDate;

        public OverviewController(IRequestDispatcher dispatcher, IEventAggregator aggregator) : base(aggregator)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Example: on the first Start both dates are null, so DetermineLastDate runs. When the
        /// view is shown again later, the stored range is set on the view and reloaded directly.
        /// </summary>
        public void Start()
        {
            View.Show();
            View.Display();
            if (!fromDate.HasValue || !toDate.HasValue)
                DetermineLastDate();
            else
            {
                View.SetDate(fromDate.Value, toDate.Value);
                LoadDateRecords(fromDate.Value, toDate.Value);
            }
        }

        private void DetermineLastDate()
        {
            // Uses the single last picked date for both ends, giving a one-day range. The dates
            // are stored even when the view has been released.
            dispatcher.Execute<GetLastDatePickedRequest, GetLastDatePickedResponse>(new GetLastDatePickedRequest(), (req, res, ex) =>
                                                                                                 {
                                                                                                     fromDate = res.Date;
                                                                                                     toDate = res.Date;
                                                                                                     if (IsViewAssigned)
                                                                                                     {
                                                                                                         View.SetDate(fromDate.Value, toDate.Value);
                                                                                                         LoadDateRecords(fromDate.Value, toDate.Value);
                                                                                                     }
                                                                                                 });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            // A range picked in the view is stored and reloaded through LoadDateRecords;
            // BeforeViewDestroy removes the handler.
            View.DateSelected += LoadDateRecords;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.DateSelected -= LoadDateRecords;
        }

        private void LoadDateRecords(DateTime fromDate, DateTime toDate)
        {
            this.fromDate = fromDate;
            this.toDate = toDate;

            if (!IsViewAssigned)
                return;

            dispatcher.Execute<GetHouseQuantitiesRequest, GetHouseQuantitiesResponse>(new GetHouseQuantitiesRequest { FromDate = fromDate, ToDate = toDate }, (req, res, ex) =>
                                                                                                                                                                         {
                                                                                                                                                                             if (!IsViewAssigned || ex != null)
                                                                                                                                                                                 return;

                                                                                                                                                                             View.Show(res.Houses);
                                                                                                                                                                         });
            // An error here also leads to the fixed fallback, so while the view is assigned it
            // always receives a password.
            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("HouseOverview.SalesValue.Password"),
                (req, res, ex) =>
                {
                    var password = ex == null ? res.Value : null;
                    if (string.IsNullOrWhiteSpace(password))
                        password = "1";

                    if (IsViewAssigned)
                        View.SetSalesValuePassword(password);
                });
        }

        /// <summary>
        /// Override of the base class's refresh hook. It repeats Start's choice between looking up
        /// the last date and reloading the stored range, but does not show the view or set its
        /// dates.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();

            if (!fromDate.HasValue || !toDate.HasValue)
                DetermineLastDate();
            else
            {
                LoadDateRecords(fromDate.Value, toDate.Value);
            }
        }
    }
}
