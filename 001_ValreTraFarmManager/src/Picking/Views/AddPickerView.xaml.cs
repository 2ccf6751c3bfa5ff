/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    public partial class AddPickerView : UserControl
    {
        public AddPickerView()
        {
            InitializeComponent();
        }
    }
}
