/*
 * Code-behind for the dashboard control. Its constructor only loads the XAML layout and adds no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for DashboardView.xaml
    /// </summary>
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
