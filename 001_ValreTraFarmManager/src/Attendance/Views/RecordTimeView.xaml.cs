namespace ValreTra.FarmManager.Attendance.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RecordTimeView.xaml
    /// </summary>
    public partial class RecordTimeView : UserControl
    {
        /// <summary>
        /// Layout only; the Clock button binds by name to the record view model.
        /// </summary>
        public RecordTimeView()
        {
            this.InitializeComponent();
        }
    }
}
