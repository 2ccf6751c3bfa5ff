/*
 * ReferencePeriodSelected passes an int back; Show lists reference periods with a details flag, or
 * a list of per-picker pay period details.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IReferencePeriodReportsView : IView
    {
        Action<int> ReferencePeriodSelected { get; set; }
        void Show(List<ReferencePeriod> referencePeriods, bool details);
        void Show(List<PayPeriodPicker> details);
    }
}
