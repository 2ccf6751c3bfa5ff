/*
 * WPF user control code-behind that only loads its XAML markup.
 */
namespace ValreTra.FarmManager.Stock.Views {

    /// <summary>
    /// StockOverviewView
    /// </summary>
    public partial class StockOverviewView : System.Windows.Controls.UserControl {

        public StockOverviewView() {
            // Builds the element tree defined in the paired XAML file.
            InitializeComponent();
        }
    }
}
