/*
 * Asks the user to confirm removing a time entry or an attendance entry and, on confirmation,
 * hands that entry back to the callback the caller supplied. Either Show overload stores its entry
 * and callback, sets the prompt and opens the view as a modal in the shell. Delete runs the stored
 * callback and then Close, which drops the callbacks and closes the modal.
 */
namespace ValreTra.FarmManager.Attendance.Views
{
    using Caliburn.Micro;
    using ValreTra.FarmManager.UI;
    using System;

    internal class DeleteTimeEntryViewModel : ModalViewModelBase
    {
        private System.Action<AttendanceViewModel.TimeAppointment> deleteAction;
        private System.Action<AttendanceViewModel.AttendanceAppointment> deleteAttendanceAction;
        
        private AttendanceViewModel.TimeAppointment appointment;
        private AttendanceViewModel.AttendanceAppointment attendanceAppointment;

        private string message;

        public void Show(AttendanceViewModel.TimeAppointment appointment, Action<AttendanceViewModel.TimeAppointment> delete)
        {
            this.deleteAction = delete;
            this.appointment = appointment;
            this.Message = "Are you sure you want to remove this entry?";

            this.shell.ShowInModal(this, true);
        }

        public void Show(AttendanceViewModel.AttendanceAppointment appointment, Action<AttendanceViewModel.AttendanceAppointment> delete)
        {
            this.deleteAttendanceAction = delete;
            this.attendanceAppointment = appointment;
            this.Message = "Are you sure you want to remove this entry?";

            this.shell.ShowInModal(this, true);
        }

        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                if (value == this.message)
                {
                    return;
                }
                this.message = value;
                this.NotifyOfPropertyChange(() => this.Message);
            }
        }

        /// <summary>
        /// Each callback is checked separately, so the overload that last opened the dialog decides
        /// which one runs; Close clearing both keeps an earlier callback from firing again.
        /// </summary>
        public void Delete()
        {
            if (this.deleteAction != null)
            {
                this.deleteAction(this.appointment);
            }
            if (this.deleteAttendanceAction != null)
            {
                this.deleteAttendanceAction(this.attendanceAppointment);
            }

            this.Close();
        }
        public override void Close()
        {
            base.Close();
            // Both callbacks are cleared whether Close comes from Delete or is called directly, so
            // a later Show starts with only its own callback.
            this.deleteAction = null;
            this.deleteAttendanceAction = null;
            this.shell.CloseModalView(true);
        }
    }
}
