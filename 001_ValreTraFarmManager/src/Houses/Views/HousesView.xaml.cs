using Caliburn.Micro;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.UI;
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for HousesView.xaml
    /// </summary>
    public partial class HousesView : UserControl
    {
        /// <summary>
        /// Selection reaches the view model through DataContext and is ignored when that is not a
        /// HousesViewModel.
        /// </summary>
        public HousesView()
        {
            InitializeComponent();
        }

        // A house's button opens it for an update.
        private void HouseSelected(object sender, RoutedEventArgs e) => (DataContext as HousesViewModel)?.HouseSelected((HouseData)((FrameworkElement)sender).DataContext);
    }
}
