/*
 * Wages reporting view with two selection callbacks: a reference period by int and a pay period by
 * value. Show has four overloads: reference periods, pay periods, reference period picker
 * overviews and pay records; the last two also take a print-details flag and extra text.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IWagesReportsView: UI.IView
    {
        Action<int> ReferencePeriodSelected { get; set; }
        Action<PayPeriodData> PayPeriodSelected { get; set; }

        void Show(List<ReferencePeriod> referencePeriods);
        void Show(List<PayPeriodData> payPeriods);
        void Show(List<ReferencePeriodPickerOverview> details, bool printDetails, string additionalText);
        void Show(List<PayRecordData> referencePeriods, bool printDetails, string additionalText);
    }
}
