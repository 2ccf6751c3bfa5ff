/*
 * Code-behind for the product list: on a mouse-button event, the list's selected product is passed
 * to the view model's Activate.
 */
using System.Windows.Controls;
using System.Windows.Input;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for ActivateProductView.xaml: a double-clicked product is offered for
    /// reactivation.
    /// </summary>
    public partial class ActivateProductView : UserControl
    {
        public ActivateProductView()
        {
            InitializeComponent();
        }

        private void ProductChosen(object sender, MouseButtonEventArgs e)
        {
            var product = Products.SelectedItem as ProductData;
            // Nothing happens when no product is selected or the data context isn't an
            // ActivateProductViewModel.
            if (product != null)
                (DataContext as ActivateProductViewModel)?.Activate(product);
        }
    }
}
