/*
 * Lets the user search despatch invoices by date range and customer, then raise them one at a
 * time. The date range is restored from local settings when the object is built and saved back on
 * each Search, which passes the range and customer to the Load delegate. The caller answers by
 * showing the found invoices; Submit confirms, checks pricing and then removes the invoice from
 * the list and passes it to the Raise delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public class RaiseInvoiceViewModel : ViewModelBase, IRaiseInvoiceView
    {
        #region SETTINGS

        private static readonly string Despatchfromdate = "DespatchFromDate";

        private static readonly string Despatchtodate = "DespatchToDate";

        #endregion
        
        private readonly ObservableCollection<Invoice> invoices;
        private ILocalSettings localSettings;

        public RaiseInvoiceViewModel(ILocalSettings localSettings)
        {
            this.localSettings = localSettings;
            // Today is the fallback for either date whose saved text is missing or does not parse.
            FromDate = DateTime.Now.Date;
            ToDate = DateTime.Now.Date;
            string fromDateString = localSettings.AsString(Despatchfromdate);
            string toDateString = localSettings.AsString(Despatchtodate);
            // Search stores dates in the "u" pattern, which ends in Z; parsing with
            // AdjustToUniversal keeps that value in UTC, so the date part read back matches the
            // date saved.
            if (DateTime.TryParse(fromDateString, CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal, out var fromDate))
            {
                FromDate = fromDate.Date;
            }

            if (DateTime.TryParse(toDateString, CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal, out var toDate))
            {
                ToDate = toDate.Date;
            }

            invoices = new ObservableCollection<Invoice>();
        }

        public override string Title => "Raise Invoice";

        public void Show(List<ContactData> customers)
        {
            Customers = customers;
            // Customers has a private auto-setter, so the change is announced here by hand.
            NotifyOfPropertyChange(() => Customers);
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
        }

        public void Show(List<Invoice> transactions)
        {
            Invoices.Clear();
            // The existing collection is refilled rather than replaced, since the Invoices setter
            // ignores any value.
            Telerik.Windows.Controls.CollectionExtensions.AddRange(Invoices, transactions);
        }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        /// <summary>
        /// The customers to choose from, as last shown.
        /// </summary>
        public List<ContactData> Customers { get; private set; }

        public ContactData SelectedCustomer { get; set; }

        public void Search()
        {
            // Load is called before the range is saved, and the range is saved even when no
            // delegate is set.
            Load?.Invoke(FromDate, ToDate, SelectedCustomer);
            localSettings.SaveString(Despatchfromdate, FromDate.ToString("u"));
            localSettings.SaveString(Despatchtodate, ToDate.ToString("u"));
        }

        public void Submit(Invoice invoice)
        {
            if (!invoice.CanRaiseInvoice)
            {
                return;
            }

            // The flag is cleared while the dialogs are open so the same invoice cannot be
            // submitted twice; every "No" path sets it back.
            invoice.CanRaiseInvoice = false;
            if (this.MessageBoxShow("Are you sure you want to raise and submit this invoice for processing? It will not be possible to amend details once they are submitted.",
                    "Raise Invoice", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (VerifySafeToContinue(invoice))
                {
                    // The invoice leaves the list before Raise runs, so it is no longer shown
                    // whatever Raise does.
                    Invoices.Remove(invoice);
                    Raise?.Invoke(invoice);
                }
                else
                {
                    invoice.CanRaiseInvoice = true;
                }
            }
            else
            {
                invoice.CanRaiseInvoice = true;
            }
        }

        private bool VerifySafeToContinue(Invoice invoice)
        {
            // All lines priced means no prompt; an invoice with no lines also passes here, because
            // TrueForAll is true for an empty list.
            if (invoice.Details.TrueForAll(d => d.UnitValue > 0M))
            {
                return true;
            }

            // A mix of priced and unpriced lines asks about inconsistent pricing; when no line has
            // a price the next prompt asks about missing prices instead.
            if (invoice.Details.Any(d => d.UnitValue > 0M))
            {
                return this.MessageBoxShow("Some products have prices and some do not." + Environment.NewLine + "Are you sure you want to raise the invoice with missing prices?", "Inconsistent Pricing",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            }

            return this.MessageBoxShow("There are no prices entered for this invoice. Please update the prices if they are known to allow faster processing of this invoice."
                                  + Environment.NewLine + "Are you sure you want to raise the invoice with no prices?", "Missing Prices",
                MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public ObservableCollection<Invoice> Invoices
        {
            get => invoices;
            // Assignments are ignored so bindings keep the single collection created in the
            // constructor.
            set { }
        }

        public Action<DateTime, DateTime, ContactData> Load { get; set; }

        public Action<Invoice> Raise { get; set; }
    }
}
