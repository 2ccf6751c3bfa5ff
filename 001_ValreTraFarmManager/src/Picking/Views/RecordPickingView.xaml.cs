using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Converters;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for RecordPickingView.xaml
    /// </summary>
    public partial class RecordPickingView : UserControl
    {
        /// <summary>
        /// Caliburn.Micro binds the named controls to the view model by convention.
        /// </summary>
        public RecordPickingView()
        {
            InitializeComponent();
        }
    }
}
