using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for AuthenticateView.xaml
    /// </summary>
    public partial class AuthenticateView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public AuthenticateView()
        {
            InitializeComponent();
        }
    }
}
