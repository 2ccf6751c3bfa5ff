/*
 * House plan view: Setup receives product types or houses, LoadData raises a pair of dates, and
 * Show takes estimates and actuals as two separate lists.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Planning.Views
{
    public interface IHousePlanView: IView
    {
        void Setup(List<ProductType> productTypes);
        void Setup(List<HouseData> houses);
        Action<DateTime, DateTime> LoadData { get; set; }
        void Show(List<HouseEstimate> estimates, List<HouseEstimate> actuals);
    }
}
