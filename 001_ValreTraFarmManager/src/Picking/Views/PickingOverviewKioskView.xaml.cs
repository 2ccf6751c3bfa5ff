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
        /// Only loads the XAML, which holds an empty grid. The view has no logic of its own.
        /// </summary>
        public PickingOverviewKioskView()
        {
            InitializeComponent();
        }
    }
}
