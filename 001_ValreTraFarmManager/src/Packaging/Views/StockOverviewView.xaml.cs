/*
 * Code-behind for the stock overview control; its constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Packaging.Data;

namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// Interaction logic for StockOverviewView.xaml
    /// </summary>
    public partial class StockOverviewView : UserControl
    {
        public StockOverviewView()
        {
            InitializeComponent();
        }
    }
}
