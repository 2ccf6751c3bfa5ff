namespace ValreTra.FarmManager.Attendance.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TimesheetView.xaml
    /// </summary>
    public partial class TimesheetView : UserControl
    {
        /// <summary>
        /// Layout only; its buttons and filter box bind by name to the timesheet view model.
        /// </summary>
        public TimesheetView()
        {
            this.InitializeComponent();
        }
    }
}
