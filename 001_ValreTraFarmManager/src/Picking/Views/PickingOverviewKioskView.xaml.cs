using System.Windows.Controls;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for PickingOverviewKioskView.xaml
    /// </summary>
    public partial class PickingOverviewKioskView : UserControl
    {
        /// <summary>
        /// Only loads the XAML: the date, the house shown, when its data was last updated and its
        /// pickers' grid. The view has no logic of its own.
        /// </summary>
        public PickingOverviewKioskView()
        {
            InitializeComponent();
        }
    }
}
