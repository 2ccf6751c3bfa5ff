/*
 * Carries the picked-products result: every active product with its per-device quantities, in the
 * order the handler sorted them.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedProductsResponse : Response
    {
        public List<PickedProduct> Products { get; private set; }

        public GetPickedProductsResponse(List<PickedProduct> products)
        {
            this.Products = products;
        }
    }
}
