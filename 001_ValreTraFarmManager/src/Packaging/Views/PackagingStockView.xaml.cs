using System.Windows.Controls;

namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// Interaction logic for PackagingStockView.xaml
    /// </summary>
    public partial class PackagingStockView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the named controls bind by convention to the view model.
        /// </summary>
        public PackagingStockView()
        {
            InitializeComponent();
        }
    }
}
