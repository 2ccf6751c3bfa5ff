/*
 * Code-behind for the house edit form; the constructor only builds the layout declared in XAML
 * through InitializeComponent.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.UI;
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for UpdateHouseView.xaml
    /// </summary>
    public partial class UpdateHouseView : UserControl
    {
        public UpdateHouseView()
        {
            InitializeComponent();
        }
    }
}
