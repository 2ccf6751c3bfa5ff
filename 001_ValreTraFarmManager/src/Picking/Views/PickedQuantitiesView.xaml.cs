/*
 * Code-behind for the PickedQuantitiesView user control, whose constructor only loads the
 * control's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for PickedQuantitiesView.xaml
    /// </summary>
    public partial class PickedQuantitiesView : UserControl
    {
        public PickedQuantitiesView()
        {
            InitializeComponent();
        }
    }
}
