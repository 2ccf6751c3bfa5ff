/*
 * Shows stock movement between two stock takes, or from one stock take to the current stock:
 * opening and closing stock, in and out transactions, and products. When the view is created, it
 * wires the view's delegates, subscribes to stock transaction events, restores the saved view
 * option and loads the list of stock takes. Every stock query goes through Load, which remembers
 * the request so that any add, update or delete event re-runs it. Changing the view option saves
 * it as a setting, and choosing a transaction or a stock take navigates to its record.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class StockOverviewController : Controller<IStockOverviewView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator aggregator;
        /// <summary>
        /// The most recent stock query. It is null until the user first picks stock, and the event
        /// handlers do nothing while it is null.
        /// </summary>
        private GetStockRequest lastRequest;

        public StockOverviewController(IRequestDispatcher dispatcher, IEventAggregator aggregator)
        {
            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        public void Show()
        {
            this.View.Show();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            this.View.StockSelected = StockSelected;
            this.View.ShowCurrentStock = LoadShowCurrentStock;
            this.View.ViewOptionChanged = ViewOptionChanged;
            this.View.Display = DisplayTransaction;
            this.View.DisplayStockTake = ShowStockTake;
            this.aggregator.Subscribe<StockTransactionDeleted>(this.Deleted, ThreadOption.UIThread);
            this.aggregator.Subscribe<StockTransactionAdded>(this.Added, ThreadOption.UIThread);
            this.aggregator.Subscribe<StockTransactionUpdated>(this.Updated, ThreadOption.UIThread);

            this.dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("StockOverviewViewOption"), (req, res, ex) => {
                // A null reply, a null value, or a value that ProductViewOptions.Parse turns into
                // null all fall back to Punnets. The exception argument is never checked here;
                // only res is.
                ProductViewOption option = null;
                if (res != null && res.Value != null)
                {
                    option = ProductViewOptions.Parse(res.Value);
                }

                if (option == null)
                {
                    option = ProductViewOptions.Punnets;
                }

                // The option is applied only if the view is still assigned when the reply arrives.
                if (this.IsViewAssigned)
                {
                    this.View.SetViewOption(option);
                }
            });

            this.dispatcher.Execute<GetStockTakesRequest, GetStockTakesResponse>(new GetStockTakesRequest(), (req, res, ex) => {
                if (!this.IsViewAssigned || ex != null)
                {
                    return;
                }

                this.View.Show(res.Stock);
            });
        }

        private void ViewOptionChanged(ProductViewOption obj)
        {
            // The option's Ref is saved under the same key that AfterViewCreate reads, and the
            // reply is ignored.
            this.dispatcher.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("StockOverviewViewOption", obj.Ref), (req, res, ex) => {
            });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            this.View.StockSelected = null;
            this.View.ShowCurrentStock = null;
            this.View.ViewOptionChanged = null;
            this.View.Display = null;
            this.View.DisplayStockTake = null;
            this.aggregator.Unsubscribe<StockTransactionDeleted>(this.Deleted);
            this.aggregator.Unsubscribe<StockTransactionAdded>(this.Added);
            this.aggregator.Unsubscribe<StockTransactionUpdated>(this.Updated);
        }

        private void ShowStockTake(StockData stock)
        {
            // Null items and items with an empty Guid are ignored instead of being opened.
            if (stock != null && stock.Guid != Guid.Empty)
            {
                Navigator.Go("Stock/StockTake/Show?id=" + stock.Guid.ToString());
            }
        }

        private void DisplayTransaction(StockTransactionData obj)
        {
            if (obj != null && obj.Guid != Guid.Empty)
            {
                Navigator.Go("Stock/DespatchRecord/Show?id=" + obj.Guid.ToString());
            }
        }

        private void StockSelected(StockData fromStock, StockData toStock)
        {
            // Both ends of the range are stock takes, and the request carries the Guid of each
            // one.
            this.Load(new GetStockRequest()
            {
                FromStockGuid = fromStock.Guid,
                ToStockGuid = toStock.Guid
            });
        }

        private void LoadShowCurrentStock(StockData fromStock)
        {
            // Only the starting stock take is sent, with CurrentStock set in place of an end stock
            // take.
            this.Load(new GetStockRequest()
            {
                CurrentStock = true,
                FromStockGuid = fromStock.Guid
            });
        }

        private void Updated(ValreTra.FarmManager.Stock.Events.StockTransactionUpdated obj)
        {
            // Re-running the stored request keeps the displayed range unchanged while its figures
            // are refreshed.
            if (this.lastRequest != null)
            {
                this.Load(this.lastRequest);
            }
        }

        private void Added(ValreTra.FarmManager.Stock.Events.StockTransactionAdded obj)
        {
            if (this.lastRequest != null)
            {
                this.Load(this.lastRequest);
            }
        }

        private void Deleted(ValreTra.FarmManager.Stock.Events.StockTransactionDeleted obj)
        {
            if (this.lastRequest != null)
            {
                this.Load(this.lastRequest);
            }
        }

        private void Load(GetStockRequest request)
        {
            // The request is stored before it is sent, so an event that arrives while this request
            // is running repeats this request and not the one before it.
            this.lastRequest = request;
            this.dispatcher.Execute<GetStockRequest, GetStockResponse>(request, (req, res, ex) => {
                // A released view or a failed request leaves the previous figures in place.
                if (!this.IsViewAssigned || ex != null)
                {
                    return;
                }

                this.View.Show(res.OpeningStock, res.StockInTransactions, res.StockOutTransactions, res.ClosingStock, res.Products);
            });
        }
    }
}
