/*
 * Shows stock totals per contact over a date range, either for dispatches or for receipts
 * depending on which entry point opened the view. Show and ShowReceipts set the receipts flag
 * before opening the view, and every totals request reads that flag. When the view raises Load,
 * the range is stored so that later add, update or delete events for stock transactions re-run the
 * same query and refresh the totals. Choosing a row navigates to that record by its Guid.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class DispatchController : Controller<IDispatchView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator aggregator;
        /// <summary>
        /// Last range the view asked for; both stay default(DateTime) until the view first raises
        /// Load, so an event that arrives before then queries with that default range.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;
        /// <summary>
        /// True for receipts and false for dispatches; it goes into each totals request, so it has
        /// to be set before the view loads.
        /// </summary>
        private bool receipts;

        public DispatchController(IRequestDispatcher dispatcher, IEventAggregator aggregator)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }

            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        public void Show()
        {
            this.receipts = false;
            // The permission result is passed to the view together with the mode, and the view
            // decides what to do with it.
            bool showValue = ServiceLocator.Current.GetInstance<IPermissionsService>().IsAllowed("Stock/Dispatch/ShowValue");
            this.View.Show(receipts, showValue);
        }

        public void ShowReceipts()
        {
            this.receipts = true;
            bool showValue = ServiceLocator.Current.GetInstance<IPermissionsService>().IsAllowed("Stock/Dispatch/ShowValue");
            this.View.Show(receipts, showValue);
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            View.Load += GetTransactions;
            View.Display += DisplayTransaction;
            // Each of the three transaction events leads to the same reload of the stored range,
            // so any change to stock transactions refreshes the totals.
            this.aggregator.Subscribe<StockTransactionDeleted>(this.Deleted, ThreadOption.UIThread);
            this.aggregator.Subscribe<StockTransactionAdded>(this.Added, ThreadOption.UIThread);
            this.aggregator.Subscribe<StockTransactionUpdated>(this.Updated, ThreadOption.UIThread);
        }

        private void Updated(StockTransactionUpdated obj)
        {
            GetTransactions(this.fromDate, this.toDate);
        }

        private void Added(StockTransactionAdded obj)
        {
            GetTransactions(this.fromDate, this.toDate);
        }

        private void Deleted(StockTransactionDeleted obj)
        {
            GetTransactions(this.fromDate, this.toDate);
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.Load -= GetTransactions;
            View.Display -= DisplayTransaction;
            // Mirrors the subscriptions above so that events no longer trigger reloads once the
            // view has been destroyed.
            this.aggregator.Unsubscribe<StockTransactionDeleted>(this.Deleted);
            this.aggregator.Unsubscribe<StockTransactionAdded>(this.Added);
            this.aggregator.Unsubscribe<StockTransactionUpdated>(this.Updated);
        }

        private void DisplayTransaction(Guid guid)
        {
            Navigator.Go("Stock/DespatchRecord/Show?id=" + guid.ToString());
        }

        private void GetTransactions(DateTime fromDate, DateTime toDate)
        {
            this.fromDate = fromDate;
            this.toDate = toDate;
            this.dispatcher.Execute<StockTransactionTotalsRequest, StockTransactionTotalsResponse>(new StockTransactionTotalsRequest(fromDate, toDate, receipts), (req, res, ex) => {
                // The reply is dropped if the view was released in the meantime or the request
                // failed, which leaves the previous totals on screen.
                if (!this.IsViewAssigned || ex != null)
                {
                    return;
                }

                this.View.SetTransaction(res.ContactTotals, res.Total);
            });
        }
    }
}
