/*
 * Lists active products together with the system products and types the view needs, and reloads
 * all of them whenever a product is reactivated. Start shows the view and calls LoadProducts,
 * which sends three independent requests. Each reply fills its own part of the view. The view's
 * reactivate action navigates to an activation screen, and a ProductActivated event triggers a
 * full reload.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class ProductsController : Controller<IProductsView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator eventAggregator;

        public ProductsController(IRequestDispatcher dispatcher, IEventAggregator eventAggregator)
        {
            this.dispatcher = dispatcher;
            this.eventAggregator = eventAggregator;
        }

        public void Start()
        {
            View.Show();
            LoadProducts();
        }

        protected override void AfterViewCreate()
        {
            // The base after-create wiring runs first.
            base.AfterViewCreate();

            View.ReactivateProduct = ShowDeactivatedProducts;
            // Subscribed here and removed in BeforeViewDestroy, so the handler is active only
            // while the view exists.
            eventAggregator.Subscribe<ProductActivated>(ProductActivated);
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.ReactivateProduct = null;
            eventAggregator.Unsubscribe<ProductActivated>(ProductActivated);
        }

        private static void ShowDeactivatedProducts()
        {
            // Navigates by route name only; the product list stays as it is until a
            // ProductActivated event reloads it.
            Navigator.Go("Picking/ActivateProduct/Start");
        }

        private void ProductActivated(ProductActivated args)
        {
            LoadProducts();
        }

        private void LoadProducts()
        {
            // System products and types are requested separately by ProductTypeType. Each reply
            // goes to its own view setup method, so neither depends on the other finishing first.
            dispatcher.Execute<GetProductTypesRequest, GetProductTypesResponse>(
                new GetProductTypesRequest(ProductTypeType.Product),
                (req, res, ex) =>
                {
                    if (!IsViewAssigned || ex != null)
                        return;

                    View.SetupSystemProducts(res.ProductTypes);
                });

            dispatcher.Execute<GetProductTypesRequest, GetProductTypesResponse>(
                new GetProductTypesRequest(ProductTypeType.Type),
                (req, res, ex) =>
                {
                    if (!IsViewAssigned || ex != null)
                        return;

                    View.SetupTypes(res.ProductTypes);
                });

            // Only active products are requested, so a reactivated product appears only after the
            // reload triggered by ProductActivated.
            dispatcher.Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest() { ActiveOnly = true }, (req, res, ex) =>
            {
                // This reply checks ex like the two above. SetProducts still skips the
                // view when it is gone.
                if (ex != null)
                    return;

                SetProducts(res.Products);
            });
        }

        private void SetProducts(List<ProductData> products)
        {
            if (!IsViewAssigned)
                return;

            View.ShowProducts(products);
        }
    }
}
