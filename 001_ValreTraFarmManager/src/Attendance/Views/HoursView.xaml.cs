namespace ValreTra.FarmManager.Attendance.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HoursView.xaml
    /// </summary>
    public partial class HoursView : UserControl
    {
        /// <summary>
        /// Layout only; the dates and the View button bind by name to the hours view model.
        /// </summary>
        public HoursView()
        {
            this.InitializeComponent();
        }
    }
}
