using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for AddContactView.xaml
    /// </summary>
    public partial class AddContactView : UserControl
    {
        public AddContactView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A row's Remove button hands its product price to the view model.
        /// </summary>
        private void RemoveProduct_Click(object sender, RoutedEventArgs e) =>
            (DataContext as AddContactViewModel)?.RemoveProduct(((FrameworkElement)sender).DataContext as ContactProductData);
    }
}
