/*
 * GetPickedQuantities is raised with two dates; Show receives picked quantities along with product
 * and category lists, and SetDates sets the two dates shown.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IPickedQuantitiesView : UI.IView
    {
        event Action<DateTime,DateTime> GetPickedQuantities;
        void Show(List<Entities.PickedQuantity> data, List<ProductData> products, List<ProductData> categories);
         void SetDates(DateTime start, DateTime end);
    }
}
