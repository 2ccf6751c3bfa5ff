namespace ValreTra.FarmManager.Attendance.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DeleteTimeEntryView.xaml
    /// </summary>
    public partial class DeleteTimeEntryView : UserControl
    {
        /// <summary>
        /// Layout only; the message and buttons bind by name to the delete view model.
        /// </summary>
        public DeleteTimeEntryView()
        {
            this.InitializeComponent();
        }
    }
}
