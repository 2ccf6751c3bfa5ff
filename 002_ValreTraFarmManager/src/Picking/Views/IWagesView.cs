/*
 * Main wages screen: it raises LoadDateRange, LoadPayPeriod and PayPeriodCreated and is fed a
 * period, period lists and record lists through three Show overloads. Setters pass payslip print
 * options, a show-time flag, pay period duration, strict mode and a configuration Setting.
 */
using System;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Picking.Entities;
using PayPeriodData = ValreTra.FarmManager.Picking.Data.PayPeriodData;
using PayRecordData = ValreTra.FarmManager.Picking.Data.PayRecordData;

namespace ValreTra.FarmManager.Picking.Views
{
    using System.Collections.Generic;
    using UI;

    public interface IWagesView : IView
    {
        void Display();
        void Show(PayPeriodData period);
        void Show(List<PayPeriodData> payPeriods);
        void Show(List<PayRecordData> records);
        event Action<DateTime, DateTime> LoadDateRange;
        event Action<PayPeriodData> LoadPayPeriod;
        event Action<PayPeriodData> PayPeriodCreated;
       
        void SetOptions(PayslipPrintOptions  payslipPrintOptions);

       void SetAllowShowTime(string val);
        void SetPayPeriodDuration(string val);
        void SetPayPeriodStrictMode(bool strictMode);
        void SetConfigurationSettings(Setting setting);

    }
}
