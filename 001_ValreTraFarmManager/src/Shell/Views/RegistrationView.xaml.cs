using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for RegistrationView.xaml
    /// </summary>
    public partial class RegistrationView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public RegistrationView()
        {
            InitializeComponent();
        }
    }
}
