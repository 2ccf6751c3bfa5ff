/*
 * Edits one stock take. Show opens the view, reports the most recent stock take and loads the
 * active products; when an id is given, it then loads that stock take into the view. A hud covers
 * the product and stock take loading. Add, delete and update come from the view through delegates
 * that are wired when the view is created and cleared before it is destroyed. Each of them sends
 * its request and returns to the stock overview once the dispatcher replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class StockTakeController : Controller<IStockTakeView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IHud hud;

        public StockTakeController(
            IRequestDispatcher dispatcher, IHud hud)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (hud == null)
            {
                throw new ArgumentNullException("hud");
            }

            this.dispatcher = dispatcher;
            this.hud = hud;
        }

        /// <summary>
        /// When id is null the view starts empty for a new stock take. Otherwise id must be a Guid
        /// string, because Guid.Parse throws FormatException on any other text.
        /// </summary>
        public void Show(string id = null)
        {
            this.View.Show();
            // The takes come newest first, so the first is the last one taken.
            this.dispatcher.Execute<GetStockTakesRequest, GetStockTakesResponse>(
                new GetStockTakesRequest(),
                (req, res, ex) => {
                    if (this.IsViewAssigned && ex == null)
                    {
                        var last = res.Stock.FirstOrDefault();
                        // If there are no stock takes, the info is set to null instead of to text.
                        this.View.SetLastStockTakeInfo(last == null ? null : "Last stock take: " + last.Display);
                    }
                });
            // The hud is shown before the product request and is dismissed in whichever callback
            // ends the chain: on failure, when there is no id, or after the stock take loads.
            this.hud.Show("Loading");
            this.dispatcher.Execute<GetProductsRequest, GetProductsResponse>(
                new GetProductsRequest() { ActiveOnly = true }, 
                (req, res, ex) => {
                    if (!this.IsViewAssigned || ex != null)
                    {
                        this.hud.Dismiss();
                        return;
                    }

                    // The request asks for active products only, and any inactive product in the
                    // reply stops the load with an exception before the view gets the list.
                    if (res.Products.Any(r => r.Active == false))
                    {
                        throw new Exception("Inactive products");
                    }

                    this.View.SetProducts(res.Products);

                    if (id != null)
                    {
                        // The stock take is requested only after the products have been set on the
                        // view, so the view receives the products before the stock take.
                        this.dispatcher.Execute<LoadStockTakeRequest, LoadStockTakeResponse>(
                            new LoadStockTakeRequest(Guid.Parse(id)), 
                            (stockreq, stockres, exception) => {
                            this.hud.Dismiss();
                            if (!this.IsViewAssigned || exception != null)
                            {
                                return;
                            }

                            this.View.Show(stockres.Stock);
                        });
                    }
                    else
                    {
                        this.hud.Dismiss();
                    }
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            this.View.Add = this.AddStockTake;
            this.View.DeleteStock = this.DeleteStockTake;
            this.View.UpdateStock = this.UpdateStockTake;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            this.View.Add = null;
            this.View.DeleteStock = null;
            this.View.UpdateStock = null;
        }

        private void AddStockTake(StockData stock)
        {
            var request = new AddStockTakeRequest(stock);
          
            this.dispatcher.Execute<AddStockTakeRequest, AddStockTakeResponse>(request, (req, res, ex) => {
                Navigator.Go("Stock/StockOverview/Show");    
            });
        }

        private void DeleteStockTake(StockData stock)
        {
            // Only the Guid of the stock take is sent for deletion.
            var request = new DeleteStockTakeRequest(stock.Guid);

            this.dispatcher.Execute<DeleteStockTakeRequest, DeleteStockTakeResponse>(request, (req, res, ex) => {
                Navigator.Go("Stock/StockOverview/Show");    
            });
        }

        private void UpdateStockTake(StockData stock, List<StockDetailData> toDelete)
        {
            // Detail rows removed in the view are sent separately in toDelete, alongside the
            // updated stock take.
            var request = new UpdateStockTakeRequest(stock, toDelete);
          
            // Navigation back to the overview happens in the reply callback, after the dispatcher
            // has handled the update.
            this.dispatcher.Execute<UpdateStockTakeRequest, UpdateStockTakeResponse>(request, (req, res, ex) => {
                Navigator.Go("Stock/StockOverview/Show");    
            });
        }
    }
}
