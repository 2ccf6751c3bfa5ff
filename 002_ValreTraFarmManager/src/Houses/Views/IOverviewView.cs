/*
 * Overview view contract: shows house totals for a date range and raises DateSelected when the
 * user picks a new range.
 */
using System;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    public interface IOverviewView : IView
    {
        void Display();
        void SetDate(DateTime fromDate, DateTime toDate);

        void Show(System.Collections.Generic.List<HouseTotal> data);
        void SetSalesValuePassword(string val);
        event Action<DateTime, DateTime> DateSelected;
    }
}
