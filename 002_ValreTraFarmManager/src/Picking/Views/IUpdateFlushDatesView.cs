/*
 * Shows a house cycle with picking days as date, int and decimal tuples, and returns int and date
 * pairs through a write-only UpdateFlushStartDates setter.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IUpdateFlushDatesView: IView
    {
        void Show(HouseCycleData cycle, List<Tuple<DateTime, int, decimal>> pickingdays);
        Action<HouseCycleData, List<Tuple<int, DateTime>>> UpdateFlushStartDates { set; }
    }
}
