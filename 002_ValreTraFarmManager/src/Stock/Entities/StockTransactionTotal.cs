/*
 * Aggregates a contact's stock transactions for display: totals per product and per category, the
 * transactions themselves, an untyped Display list and flags that drive what the view shows.
 * Lookup is a public dictionary keyed by product Guid that starts empty, so its entries come from
 * outside this class. ValueString builds the value and value-per-weight-unit text from the
 * contact's currency, or from the farm's when no contact is set. Only ShowValue raises change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Properties;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Entities
{
    public class StockTransactionTotal : INotifyPropertyChanged
    {
        public readonly Dictionary<Guid, ProductTotal> Lookup = new Dictionary<Guid, ProductTotal>();

        private bool showValue;

        /// <summary>
        /// CategoryTotals is not created here, so it stays null until assigned, unlike the three
        /// lists built below.
        /// </summary>
        public StockTransactionTotal()
        {
            ProductTotals = new List<ProductTotal>();
            Display       = new List<object>();
            Transactions  = new List<StockTransactionData>();
        }
        
        public ContactData Contact { get; set;}

        public decimal Weight { get; set; }

        public List<ProductTotal> ProductTotals { get; private set;}

        public List<ProductTotal> CategoryTotals { get; set;}

        public List<StockTransactionData> Transactions { get; private set; }

        public List<object> Display { get; private set; }

        #region Display Properties

        public string Name 
        {
            // Returns an empty string rather than null when no contact is attached, so bindings
            // show a blank.
            get { return Contact != null ? Contact.Name : string.Empty; }
        }

        public bool ShowValue 
        {
            get { return showValue; }
            set
            {
                // Equal assignments return early, so listeners only hear of real changes.
                if (value == showValue) return;
                showValue = value;
                OnPropertyChanged("ShowValue");
            }
        }

        public string ValueString
        {
            // Shows nothing when Value is zero or negative. Otherwise it shows the currency
            // string, and when Weight is positive it adds a rate to up to three decimals; e.g.
            // Value 120 and Weight 40 add 3.0 with the currency text and the farm weight unit. The
            // contact's currency is used first, with FarmConfiguration.Currency as the fallback.
            get { return Value > 0 ? Value.ToCurrencyString(Contact?.Currency ?? FarmConfiguration.Currency) + (Weight > 0 ? string.Format("    {0:0.0##} {1}/{2}", Value / Weight, (Contact?.Currency ?? FarmConfiguration.Currency).ToCurrencyString(), FarmConfiguration.WeightUnit) : string.Empty) : string.Empty; }
        }

        public decimal Value { get; set; }

        public decimal GradedValue { get; set; }

        public bool IsGraded { get; set; }

        public bool HasGrade1 { get; set; }

        public bool HasGrade2 { get; set; }

        public bool HasGradeReject { get; set; }

        public bool HasReference { get; set; }

        public bool HasInvoices { get; set; }

        public bool HasCrates { get; set; }

        public bool HasNotes { get; set; }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Implements <see cref="INotifyPropertyChanged"/>.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
