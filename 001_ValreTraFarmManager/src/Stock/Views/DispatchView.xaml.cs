using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for DispatchView.xaml
    /// </summary>
    public partial class DispatchView : UserControl
    {
        public DispatchView()
        {
            // Creates the named buttons, which Caliburn.Micro's naming conventions bind to the
            // view model's same-named actions.
            InitializeComponent();
        }

        private DispatchViewModel ViewModel => DataContext as DispatchViewModel;

        /// <summary>
        /// Settings opens the popup holding the show-value choice.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e) => DespatchSettingsPopup.IsOpen = true;

        // A customer's buttons hand its row to the view model; picking one of its transactions
        // opens that record.
        private void PrintCustomer_Click(object sender, RoutedEventArgs e) =>
            ViewModel?.PrintCustomer(((FrameworkElement)sender).DataContext as StockTransactionTotalWrapper);

        private void ExportCustomer_Click(object sender, RoutedEventArgs e) =>
            ViewModel?.ExportCustomer(((FrameworkElement)sender).DataContext as StockTransactionTotalWrapper);

        private void Transaction_SelectionChanged(object sender, SelectionChangedEventArgs e) => ViewModel?.SelectionChanged(e);
    }
}
