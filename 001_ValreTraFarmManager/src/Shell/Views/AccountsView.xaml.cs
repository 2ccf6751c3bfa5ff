using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for AccountsView.xaml
    /// </summary>
    public partial class AccountsView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public AccountsView()
        {
            InitializeComponent();
        }
    }
}
