/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public partial class ActivatePickerView : UserControl
    {
        public ActivatePickerView()
        {
            InitializeComponent();
        }
    }
}
