using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for SignInView.xaml
    /// </summary>
    public partial class SignInView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public SignInView()
        {
            InitializeComponent();
        }
    }
}
