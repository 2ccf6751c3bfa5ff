/*
 * Code-behind for the stock take screen. It loads its markup and passes a line's Delete click to
 * the StockTakeViewModel in DataContext, using the clicked button's own DataContext as the line.
 * Nothing happens if DataContext is another type.
 */
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public partial class StockTakeView : UserControl
    {
        public StockTakeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A line's Delete button hands that line to the view model.
        /// </summary>
        private void DeleteProduct_Click(object sender, RoutedEventArgs e) =>
            (DataContext as StockTakeViewModel)?.DeleteProduct(((FrameworkElement)sender).DataContext as StockDetailData);
    }
}
