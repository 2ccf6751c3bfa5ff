using System.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for OverviewView.xaml
    /// </summary>
    public partial class OverviewView : UserControl
    {
        /// <summary>
        /// No logic beyond loading the XAML.
        /// </summary>
        public OverviewView()
        {
            InitializeComponent();
        }
    }
}
