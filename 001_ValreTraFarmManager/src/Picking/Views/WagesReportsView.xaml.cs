using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for WagesReportsView.xaml
    /// </summary>
    public partial class WagesReportsView : UserControl
    {
        public WagesReportsView()
        {
            InitializeComponent();
        }
    }
}
