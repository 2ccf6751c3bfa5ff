/*
 * Lets the user bring deactivated products back into use, following the same pattern as the picker
 * screen. Start shows the view, then dispatches a GetProductsRequest flagged DeactivatedOnly and
 * passes the returned list to the view. A product chosen in the view goes out as an
 * ActivateProductRequest, and its callback publishes ProductActivated with the request's product
 * for other parts of the program.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class ActivateProductController : Controller<IActivateProductView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator eventAggregator;

        public ActivateProductController(IRequestDispatcher dispatcher, IEventAggregator eventAggregator)
        {
            this.dispatcher = dispatcher;
            this.eventAggregator = eventAggregator;
        }

        public void Start()
        {
            View.Show();

            LoadDeactivatedProducts();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            // This handler is attached when the view is created and detached in BeforeViewDestroy,
            // keeping exactly one subscription per view instance.
            View.ActivateProduct += ActivateProduct;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            
            View.ActivateProduct -= ActivateProduct;
        }

        private void ActivateProduct(ProductData product)
        {
            dispatcher.Execute(new ActivateProductRequest { Product = product }, (req, res, ex) =>
            {
                // The product in the event is the one that was sent, read back from the request
                // object.
                eventAggregator.Publish(new ProductActivated { Product = req.Product });
            });
        }

        private void LoadDeactivatedProducts()
        {
            dispatcher.Execute(new GetProductsRequest { DeactivatedOnly = true}, (req, res, ex) =>
            {
                // On an exception the list is not set, so res is never read.
                if (ex != null) return;
                SetProducts(res.Products);
            });
        }

        private void SetProducts(List<ProductData> products)
        {
            // The list goes to the view directly, with no IsViewAssigned check.
            View.Show(products);
        }
    }
}
