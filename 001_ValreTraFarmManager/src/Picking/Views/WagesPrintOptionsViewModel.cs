/*
 * Holds payslip print options for a modal dialog. Show stores an options object and a save
 * callback. Save passes that same object to the callback and closes the modal.
 */
using System;
using System.Threading.Tasks;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    public class WagesPrintOptionsViewModel : ModalViewModelBase
    {
        private Action<PayslipPrintOptions> save;
        private PayslipPrintOptions options;

        public void Show(PayslipPrintOptions options, Action<PayslipPrintOptions> save)
        {
            this.options = options;
            this.save = save;
        }

        public void Save()
        {
            // Requires Show to have run first, because the callback is only set there.
            save(options);
            Close();
        }

        public override Task TryCloseAsync(bool? dialogResult = null)
        {
            return base.TryCloseAsync(dialogResult);
        }

        public override void Close()
        {
            base.Close();
            this.shell.CloseModalView(true);
        }

        /// <summary>
        /// Returns the same instance Show received, so edits made through it are what Save passes
        /// on.
        /// </summary>
        public PayslipPrintOptions Options { get { return options; } }
    }
}
