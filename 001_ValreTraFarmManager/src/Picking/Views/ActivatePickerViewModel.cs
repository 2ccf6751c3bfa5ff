/*
 * Lets the user choose one picker from a supplied list, narrowed by a text filter, and raises
 * ActivatePicker for the choice after a yes/no confirmation. Show(list) stores the full list and
 * runs the filter. Each change to Filter runs it again on a background task, and a continuation
 * replaces Pickers with the result. Setting SelectedPicker starts the confirmation: Yes raises the
 * event and closes the modal, and No clears the selection again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    public class ActivatePickerViewModel : ModalViewModelBase, IActivatePickerView
    {
        /// <summary>
        /// The full list given to Show(list); Pickers holds the subset that passes the current
        /// filter.
        /// </summary>
        private List<PickerData> allPickers;
        private List<PickerData> pickers;
        private string filter;
        private PickerData selectedPicker;

        public List<PickerData> Pickers
        {
            get { return pickers; }
            set
            {
                pickers = value;
                NotifyOfPropertyChange("Pickers");
            }
        }

        public string Filter
        {
            get { return filter; }
            set
            {
                if (value == filter) return;
                filter = value;
                NotifyOfPropertyChange(() => Filter);
                DoFilter();
            }
        }

        public override void Show()
        {
            base.Show();
            shell.ShowInModal(this, true);
        }

        public override void Close()
        {
            base.Close();
            shell.CloseModalView(true);
        }

        public void Show(List<PickerData> deactivatedPickers)
        {
            this.allPickers = deactivatedPickers;
            DoFilter();
        }

        private void DoFilter()
        {
            // The filter is a case-insensitive substring match on forename, surname or sticker,
            // and a blank filter keeps every picker. For example, "AN" becomes "an" and keeps a
            // picker whose surname is "Morgan". The continuation runs on the scheduler that is
            // current when DoFilter is called.
            Task.Factory.StartNew(() =>
                       {
                           return allPickers.Where(p =>
                               {
                                   // A null Filter is treated as empty, so every picker passes.
                                   var filter = (Filter ?? string.Empty).ToLower();
                                   if (!string.IsNullOrWhiteSpace(filter))
                                   {
                                       if ((!string.IsNullOrEmpty(p.Forename) && p.Forename.ToLower().Contains(filter)) ||
                                           (!string.IsNullOrEmpty(p.Surname) && p.Surname.ToLower().Contains(filter)) ||
                                           (!string.IsNullOrEmpty(p.Sticker) && p.Sticker.ToLower().Contains(filter)))
                                           return true;
                                       else
                                           return false;
                                   }
                                   return true;
                               }).ToList();
                       }).ContinueWith(t =>
                       {
                           if (t.IsCompleted)
                               Pickers = t.Result;
                       }, TaskScheduler.Current);
        }

        public PickerData SelectedPicker
        {
            get { return selectedPicker; }
            set
            {
                if (Equals(value, selectedPicker)) return;
                selectedPicker = value;
                NotifyOfPropertyChange(() => SelectedPicker);
                if (value != null)
                {
                    // Prompts with localized text; only a Yes answer goes on to activate the
                    // picker.
                    if (MessageBox.Show(Locale.Current.GetText("EMPLOYEE_ACTIVATE_CONFIRM"), Locale.Current.GetText("EMPLOYEE_ACTIVATE_CONFIRM_TITLE"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        DoActivatePicker(value);
                        shell.CloseModalView(true);
                    }
                    else
                    {
                        // Going back through the setter with null notifies the view and then stops
                        // at the null check, so there is no second prompt and the same picker can
                        // be chosen again.
                        SelectedPicker = null;
                    }
                }
            }
        }

        private void DoActivatePicker(PickerData picker)
        {
            // Copying the delegate to a local before the null check keeps a handler that
            // unsubscribes in between from causing a null call.
            var handler = ActivatePicker;
            if (handler != null)
                handler(picker);
        }

        public event Action<PickerData> ActivatePicker;

    }
}
