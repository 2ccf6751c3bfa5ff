/*
 * Cycle home view contract: shows house cycles, calls the ViewDetail delegate for one cycle, and
 * takes a sales value password and hidden column names.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    public interface ICycleHomeView : IView
    {
        Action<HouseCycleData> ViewDetail { get; set; }
        void Show(List<HouseCycle> list);
        void SetSalesValuePassword(string password);
        void SetHiddenColumns(List<string> hiddenColumns);
    }
}
