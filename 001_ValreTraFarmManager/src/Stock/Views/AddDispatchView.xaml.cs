using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for AddDispatchView.xaml
    /// </summary>
    public partial class AddDispatchView : UserControl
    {
        /// <summary>
        /// Code-behind for the dispatch entry view; Caliburn.Micro binds its named controls by
        /// convention.
        /// </summary>
        public AddDispatchView()
        {
            this.InitializeComponent();
        }

        // A line's Edit and Delete buttons hand that line to the view model.
        private void UpdateProduct_Click(object sender, RoutedEventArgs e) =>
            (DataContext as AddDispatchViewModel)?.UpdateProduct(((FrameworkElement)sender).DataContext as StockTransactionDetailData);

        private void DeleteProduct_Click(object sender, RoutedEventArgs e) =>
            (DataContext as AddDispatchViewModel)?.DeleteProduct(((FrameworkElement)sender).DataContext as StockTransactionDetailData);
    }
}
