/*
 * Modal view model that holds the pickers listed for barcode printing. Show copies the given list
 * into its collection and opens itself through the shell. Close runs the base close and then asks
 * the shell to close the modal.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace ValreTra.FarmManager.Picking.Views
{
    internal class PrintPickerBarcodesViewModel : ModalViewModelBase
    {
        private readonly ObservableCollection<PickerData> pickers;

        public PrintPickerBarcodesViewModel()
        {
            this.pickers = new ObservableCollection<PickerData>();
        }

        public override void Close()
        {
            base.Close();
            this.shell.CloseModalView(true);
        }

        public void Show(List<PickerData> pickers)
        {
            // The same collection instance is refilled rather than replaced, so bindings to
            // Pickers see the new items and no earlier pickers remain.
            this.pickers.Clear();
            foreach (var d in pickers)
            {
                this.pickers.Add(d);
            }

            this.shell.ShowInModal(this, true);
        }

        public ObservableCollection<PickerData> Pickers => this.pickers;
    }
}
