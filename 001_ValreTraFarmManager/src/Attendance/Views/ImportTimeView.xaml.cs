namespace ValreTra.FarmManager.Attendance.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ImportTimeView.xaml
    /// </summary>
    public partial class ImportTimeView : UserControl
    {
        /// <summary>
        /// Layout only; its buttons bind by name to the import view model.
        /// </summary>
        public ImportTimeView()
        {
            this.InitializeComponent();
        }
    }
}
