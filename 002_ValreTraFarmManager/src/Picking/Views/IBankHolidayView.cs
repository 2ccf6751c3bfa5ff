/*
 * Display-only view given pay periods, a current period and pay records; it raises nothing back.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IBankHolidayView : UI.IView
    {
        void Show(List<PayPeriodData> payPeriods, PayPeriodData currentPeriod, List<PayRecordData> records);
    }
}
