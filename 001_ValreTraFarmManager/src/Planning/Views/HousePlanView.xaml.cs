/*
 * WPF user control whose constructor only builds the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Planning.Views
{
    public partial class HousePlanView : UserControl
    {
        public HousePlanView()
        {
            InitializeComponent();
        }
    }
}
