/*
 * Shows a product list and hands a new ContactData back through Add.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public interface IAddContactView : IView
    {
        void Show(List<ProductData> products);
        Action<ContactData> Add { get; set; }
    }
}
