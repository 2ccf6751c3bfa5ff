namespace ValreTra.FarmManager.Attendance.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for EditTimeEntryView.xaml
    /// </summary>
    public partial class EditTimeEntryView : UserControl
    {
        /// <summary>
        /// Layout only; its fields and buttons bind by name to the edit view model.
        /// </summary>
        public EditTimeEntryView()
        {
            this.InitializeComponent();
        }
    }
}
