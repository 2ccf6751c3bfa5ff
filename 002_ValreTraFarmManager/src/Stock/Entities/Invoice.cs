/*
 * Summarises a contact's invoiceable weight and value for data binding, formatting them as
 * kilogram, pound and currency strings. The string properties are computed from Weight, Value and
 * Contact.Currency on each read, and their empty setters let two-way bindings attach. Only
 * CanRaiseInvoice raises change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Properties;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Stock.Entities
{
    public class Invoice : INotifyPropertyChanged
    {
        private bool canRaiseInvoice = true;

        public ContactData Contact { get; set; }

        public decimal Weight { get; set; }

        public decimal Value  { get; set; }

        public string WeightKgString
        {
            get { return Weight.ToWeightString(WeightUnit.Kg); }
            set { /* required for binding */ }
        }

        public string WeightLbString
        {
            // Weight is formatted directly as kilograms above, so it is scaled by LbsInKg here
            // before being formatted in pounds.
            get { return (Weight * WeightExtensions.LbsInKg).ToWeightString(WeightUnit.Lb); }
            set { /* required for binding */ }
        }

        public string ValueString
        {
            // Reads Contact.Currency, so Contact must be set before this value is displayed.
            get { return Value.ToCurrencyString(Currencies.GetSymbol(Contact.Currency)); }
            set { /* required for binding */ }
        }

        public string ValuePerLbString
        {
            // Divides value by weight in pounds, e.g. Value 50 and Weight 10 give 50 ÷ (10 ×
            // LbsInKg), formatted in the contact's currency with "/lb" appended.
            get { return ((Value / (Weight * WeightExtensions.LbsInKg)).ToCurrencyString(Currencies.GetSymbol(Contact.Currency))) + "/lb"; }
            set { /* required for binding */ }
        }

        public List<InvoiceDetail> Details { get; set; }

        public bool CanRaiseInvoice
        {
            get { return canRaiseInvoice; }
            set
            {
                // Equal assignments return early, so bindings only hear of real changes.
                if (value == canRaiseInvoice) return;
                canRaiseInvoice = value;
                OnPropertyChanged("CanRaiseInvoice");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
