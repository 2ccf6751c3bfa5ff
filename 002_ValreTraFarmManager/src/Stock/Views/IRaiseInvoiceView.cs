/*
 * Invoice raising view: Show fills either customers or invoices, Load raises a date range and a
 * customer, and Raise passes one invoice back.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Views
{
    public interface IRaiseInvoiceView: UI.IView
    {
        void Show(List<ContactData> customers);
        void Show(List<Invoice> transactions);
        Action<DateTime, DateTime, ContactData> Load { get; set; }
        Action<Invoice> Raise { get; set; }
    }
}
