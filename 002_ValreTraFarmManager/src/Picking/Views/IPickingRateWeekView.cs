/*
 * Weekly rate screen keyed on a day of week: Show sets it, DayOfWeekChanged and DateSelected
 * report changes, and Display fills the rate list.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IPickingRateWeekView : IView
    {
        void Show(DayOfWeek dow);
        event Action<DateTime> DateSelected;
        void Display(List<PickingRateWeek> pickingRates);
        event Action<DayOfWeek> DayOfWeekChanged;
    }
}
