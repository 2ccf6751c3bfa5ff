using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for WagesPayslipView.xaml
    /// </summary>
    public partial class WagesPayslipView : UserControl
    {
        public WagesPayslipView()
        {
            // Only loads the XAML. The named buttons bind by Caliburn.Micro naming conventions.
            InitializeComponent();
        }
    }
}
