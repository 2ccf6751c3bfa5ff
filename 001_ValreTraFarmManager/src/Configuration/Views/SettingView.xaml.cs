using System.Windows.Controls;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Interaction logic for SettingView.xaml
    /// </summary>
    public partial class SettingView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; buttons bind by name to the model's methods.
        /// </summary>
        public SettingView()
        {
            this.InitializeComponent();
        }
    }
}
