/*
 * Code-behind only loads the XAML layout and adds no logic of its own.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for UpdateFlushDatesView.xaml
    /// </summary>
    public partial class UpdateFlushDatesView : UserControl
    {
        public UpdateFlushDatesView()
        {
            InitializeComponent();
        }
    }
}
