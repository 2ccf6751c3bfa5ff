/*
 * Code-behind for the crop plan setup control: it loads its XAML layout and, on a button click,
 * calls BeginInsert on the element named Details.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ValreTra.FarmManager.Planning.Views
{
    /// <summary>
    /// Interaction logic for CropPlanSetupView.xaml
    /// </summary>
    public partial class CropPlanSetupView : UserControl
    {
        public CropPlanSetupView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Details.BeginInsert();
        }
    }
}
