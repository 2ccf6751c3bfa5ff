/*
 * Packaging hire screen: the view is given contacts, balances and records, and raises LoadContact
 * and LoadRecords with a contact and two dates, and Save with one hire record, through settable
 * delegates.
 */
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Stock.Data;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Packaging.Views
{
    public interface IPackagingHireView: UI.IView
    {
        void ShowContacts(List<ContactData> contacts);
        Action<ContactData, DateTime, DateTime> LoadContact { get; set; }
        void ShowBalances(List<PackagingHireData> balances);
        Action<ContactData, DateTime, DateTime> LoadRecords { get; set; }
        void ShowRecords(List<PackagingHireData> records);

        Action<PackagingHireData> Save { get; set; }
    }
}
