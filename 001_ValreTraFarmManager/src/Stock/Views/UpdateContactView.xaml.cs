using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for UpdateContactView.xaml
    /// </summary>
    public partial class UpdateContactView : UserControl
    {
        public UpdateContactView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A row's Remove button hands its product price to the view model.
        /// </summary>
        private void RemoveProduct_Click(object sender, RoutedEventArgs e) =>
            (DataContext as UpdateContactViewModel)?.RemoveProduct(((FrameworkElement)sender).DataContext as ContactProductData);
    }
}
