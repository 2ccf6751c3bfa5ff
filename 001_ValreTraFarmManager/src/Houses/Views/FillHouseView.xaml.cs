/*
 * Code-behind for the fill-house view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for FillHouseView.xaml
    /// </summary>
    public partial class FillHouseView : UserControl
    {
        public FillHouseView()
        {
            InitializeComponent();
        }
    }
}
