using System.Windows;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for RaiseInvoiceView.xaml
    /// </summary>
    public partial class RaiseInvoiceView
    {
        /// <summary>
        /// Builds the raise invoice view from its markup.
        /// </summary>
        public RaiseInvoiceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An invoice's button hands that invoice to the view model to raise.
        /// </summary>
        private void Submit_Click(object sender, RoutedEventArgs e) =>
            (DataContext as RaiseInvoiceViewModel)?.Submit(((FrameworkElement)sender).DataContext as Invoice);
    }
}
