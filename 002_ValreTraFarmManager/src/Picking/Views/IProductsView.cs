/*
 * Product maintenance view: it receives product types, system products and the product list, and
 * ReactivateProduct is a parameterless callback.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    using ValreTra.FarmManager.Picking.Data;
    using UI;

    public interface IProductsView : IView
    {
        void SetupTypes(List<ProductType> types);
        void SetupSystemProducts(List<ProductType> systemProducts);
        void ShowProducts(List<ProductData> products);
        Action ReactivateProduct { get; set; }
    }
}
