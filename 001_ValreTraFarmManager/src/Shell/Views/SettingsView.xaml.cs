using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
