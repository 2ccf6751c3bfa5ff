/*
 * GetPickingRates carries a date range, a flag and a subset of houses. Show is overloaded for rate
 * results and for the house list; two string setters pass a password level and a default time
 * setting.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IPickingRateView : IView
    {
        Action<DateTime, DateTime, bool, List<HouseData>> GetPickingRates { get; set; }
        void Show(List<PickingRate> data);
        void Show(List<HouseData> houses);
        void SetPasswordLevel(string level);
        void SetShowTimeByDefault(string val);
    }
}
