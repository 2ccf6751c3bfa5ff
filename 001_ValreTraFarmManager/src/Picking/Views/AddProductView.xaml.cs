/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    public partial class AddProductView : UserControl
    {
        public AddProductView()
        {
            InitializeComponent();
        }
    }
}
