/*
 * Runs a modal dialog that asks for a date and, once confirmed, hands it to a caller-supplied save
 * delegate to backdate prices. Show opens the modal and keeps the delegate; Save confirms with the
 * user, locks the buttons and passes the date plus the Finished callback to that delegate. The
 * delegate reports back through Finished: success closes the dialog through Cancel, failure shows
 * an error and unlocks the buttons. Cancel clears the delegate, so a later Save does nothing.
 */
using System;
using System.Windows;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public class BackdatePricesViewModel : ModalViewModelBase
    {
        public BackdatePricesViewModel()
        {
            // Today is the default and passes the not-in-the-future check, so Save starts enabled.
            DateFrom = DateTime.Today;
            NotBusy = true;
        }

        private bool canCancel = true;
        /// <summary>
        /// Set by Show and cleared by Cancel; it takes the chosen date and a callback that must be
        /// called with the outcome.
        /// </summary>
        private Action<DateTime, Action<bool>> saveAction;
        private bool canSave;
        private DateTime dateFrom;
        private bool notBusy;

        public bool NotBusy
        {
            get => notBusy;
            set
            {
                if (value == notBusy)
                {
                    return;
                }

                notBusy = value;
                NotifyOfPropertyChange(() => NotBusy);
            }
        }

        public DateTime DateFrom
        {
            get => dateFrom;
            set
            {
                dateFrom = value;
                // Only today or an earlier date allows saving: with today as the limit, yesterday
                // enables Save and tomorrow disables it.
                CanSave = dateFrom <= DateTime.Today;
            }
        }

        public void Show(Action<DateTime, Action<bool>> save)
        {
            shell.ShowInModal(this, true);
            this.saveAction = save;
        }

        public bool CanSave
        {
            get => canSave;
            set
            {
                if (value == canSave)
                {
                    return;
                }

                canSave = value;
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        public void Save()
        {
            var action = saveAction;
            if (action == null)
            {
                return;
            }

            // All three flags drop before the confirmation box opens, so no second Save or a
            // Cancel can start while it is shown or while the work runs.
            CanSave = false;
            CanCancel = false;
            NotBusy = false;
            if (MessageBox.Show("Backdate prices until " + DateFrom.Date.ToShortDateString() + "?", "Confirm", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Only the date part is passed on; the buttons stay locked until the delegate
                // calls Finished.
                action(DateFrom.Date, Finished);
            }
            else
            {
                // On a "No" answer nothing runs, so the buttons are unlocked straight away.
                CanSave = true;
                CanCancel = true;
                NotBusy = true;
            }
        }

        public bool CanCancel
        {
            get => canCancel;
            set
            {
                if (value == canCancel)
                {
                    return;
                }

                canCancel = value;
                NotifyOfPropertyChange(() => CanCancel);
            }
        }

        public void Cancel()
        {
            // With the delegate gone, any further Save returns at once.
            saveAction = null;
            Close();
            shell.CloseModalView(true);
        }

        private void Finished(bool success)
        {
            if (success)
            {
                Cancel();
            }
            else
            {
                MessageBox.Show("Something went wrong backdating the prices.", "Error", MessageBoxButton.OK);
                CanSave = true;
                CanCancel = true;
                NotBusy = true;
            }
        }
    }
}
