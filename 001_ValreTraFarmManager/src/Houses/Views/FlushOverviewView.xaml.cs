/*
 * Code-behind for the flush overview view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for FlushOverviewView.xaml
    /// </summary>
    public partial class FlushOverviewView : UserControl
    {
        public FlushOverviewView()
        {
            InitializeComponent();
        }
    }
}
