/*
 * Code-behind for the flush area editor; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for UpdateCycleFlushAreaView.xaml
    /// </summary>
    public partial class UpdateCycleFlushAreaView : UserControl
    {
        public UpdateCycleFlushAreaView()
        {
            InitializeComponent();
        }
    }
}
