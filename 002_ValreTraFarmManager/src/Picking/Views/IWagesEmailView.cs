/*
 * Lists pay periods and reports a chosen one back through PayPeriodSelected.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IWagesEmailView: UI.IView
    {
        Action<PayPeriodData> PayPeriodSelected { get; set; }
        void Show(List<PayPeriodData> payPeriods);
    }
}
