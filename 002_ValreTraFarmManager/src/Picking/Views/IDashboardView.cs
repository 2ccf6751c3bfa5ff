/*
 * The dashboard can open with no data or with DashboardData, take a date and report one back
 * through DateSelected. It also shows per-flush performance rows with a separate total row.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IDashboardView : IView
    {
        void Display();
        void Display(DashboardData data);
        void SetDate(DateTime date);
        Action<DateTime> DateSelected { get; set; }
        void SetCyclePerformanceData(List<FlushPerformace> flushes, FlushPerformace total);
    }
}
