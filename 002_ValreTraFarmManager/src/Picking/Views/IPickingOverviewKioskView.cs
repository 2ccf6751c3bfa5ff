/*
 * Load is invoked with a date, SetDate sets the date shown, and Show renders a per-house overview
 * list.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IPickingOverviewKioskView: IView
    {
        Action<DateTime> Load { get; set; }
        void SetDate(DateTime date);
        void Show(List<PickingOverviewKioskHouse> houses);
    }
}
