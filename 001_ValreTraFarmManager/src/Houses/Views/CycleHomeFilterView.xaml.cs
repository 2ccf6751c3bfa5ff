using System.Windows.Controls;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for CycleHomeFilterView.xaml
    /// </summary>
    public partial class CycleHomeFilterView : UserControl
    {
        /// <summary>
        /// Code behind for the filter panel; the Back button name binds to the view model's Back
        /// method by convention.
        /// </summary>
        public CycleHomeFilterView()
        {
            InitializeComponent();
        }
    }
}
