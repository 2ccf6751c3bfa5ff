using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
