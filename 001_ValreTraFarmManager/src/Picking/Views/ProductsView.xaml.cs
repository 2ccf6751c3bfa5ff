using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for productsView.xaml
    /// </summary>
    public partial class ProductsView : UserControl
    {
        public ProductsView()
        {
            // Loads the Add and Reactivate buttons and the product and category lists declared in
            // ProductsView.xaml.
            InitializeComponent();
        }
    }
}
