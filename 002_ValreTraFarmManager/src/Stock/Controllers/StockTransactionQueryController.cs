/*
 * Runs a stock transaction query for a date range and direction chosen in the view, and shows the
 * details it returns. The view calls Load through its LoadRecords delegate, which is set when the
 * view is created and cleared before it is destroyed. No query state is kept between calls.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class StockTransactionQueryController : Controller<IStockTransactionQueryView>
    {
        private readonly IRequestDispatcher dispatcher;

        public StockTransactionQueryController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Show()
        {
            this.View.Show();
        }

        private void Load(DateTime fromDate, DateTime toDate, StockTransactionDirection direction)
        {
            this.dispatcher.Execute<GetStockTransactionQueryRequest, GetStockTransactionQueryResponse>(
                new GetStockTransactionQueryRequest(fromDate, toDate, direction),
                (re, res, ex) => {
                    // A failed request or a released view leaves the previously shown details in
                    // place.
                    if (!this.IsViewAssigned || ex != null)
                    {
                        return;
                    }

                    this.View.Show(res.Details);
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            this.View.LoadRecords = Load;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            this.View.LoadRecords = null;
        }
    }
}
