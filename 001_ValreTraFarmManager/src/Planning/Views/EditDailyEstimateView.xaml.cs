/*
 * Code-behind for the daily estimate editing control; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Planning.Views
{
    /// <summary>
    /// Interaction logic for EditDailyEstimateView.xaml
    /// </summary>
    public partial class EditDailyEstimateView : UserControl
    {
        public EditDailyEstimateView()
        {
            InitializeComponent();
        }
    }
}
