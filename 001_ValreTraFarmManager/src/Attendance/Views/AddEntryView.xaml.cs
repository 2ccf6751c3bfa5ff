using System.Windows.Controls;

namespace ValreTra.FarmManager.Attendance.Views
{
    /// <summary>
    /// Interaction logic for AddEntryView.xaml
    /// </summary>
    public partial class AddEntryView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; all behaviour is in AddEntryViewModel.
        /// </summary>
        public AddEntryView ()
        {
            this.InitializeComponent();
        }
    }
}
