/*
 * Wraps one pay record with its bank holiday daily rate, days worked and total value for display.
 * Each setter raises PropertyChanged on every assignment, even when the new value equals the old
 * one, so a bound grid and the owning view model can react.
 */
using ValreTra.FarmManager.Picking.Data;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace ValreTra.FarmManager.Picking.Views
{
    public class BankHolidayPayEntity : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the daily rate after rounding. Only positive values count towards the screen's
        /// totals, and only non-zero ones are added to payslips.
        /// </summary>
        private decimal value;
        private int daysWorked;
        private decimal totalValue;

        /// <summary>
        /// Changing this property raises no notification. Add changes this record in place.
        /// </summary>
        public PayRecordData Record { get; set; }

        public decimal Value
        {
            get { return value; }
            set
            {
                this.value = value;
                NotifyOfPropertyChange(nameof(Value));
            }
        }

        public int DaysWorked
        {
            get { return daysWorked; }
            set
            {
                daysWorked = value;
                NotifyOfPropertyChange(nameof(DaysWorked));
            }
        }

        public decimal TotalValue
        {
            get { return totalValue; }
            set
            {
                totalValue = value;
                NotifyOfPropertyChange(nameof(TotalValue));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so callers can raise a change for any property name. It does nothing when there
        /// are no subscribers.
        /// </summary>
        public void NotifyOfPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
