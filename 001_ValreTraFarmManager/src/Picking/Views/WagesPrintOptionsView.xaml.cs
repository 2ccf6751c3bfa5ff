/*
 * Code-behind for the print options control; its constructor only loads the layout defined in
 * XAML, and it holds no logic of its own.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for WagesPrintOptionsView.xaml
    /// </summary>
    public partial class WagesPrintOptionsView : UserControl
    {
        public WagesPrintOptionsView()
        {
            InitializeComponent();
        }
    }
}
