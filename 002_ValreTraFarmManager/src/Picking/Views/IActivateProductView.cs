/*
 * Shows a list of ProductData and raises ActivateProduct with one of them.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IActivateProductView : UI.IView
    {
        void Show(List<ProductData> pickers);
        event Action<ProductData> ActivateProduct;
    }
}
