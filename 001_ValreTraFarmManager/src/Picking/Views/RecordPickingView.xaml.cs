using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Converters;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for RecordPickingView.xaml
    /// </summary>
    public partial class RecordPickingView : UserControl
    {
        /// <summary>
        /// Caliburn.Micro binds the named controls to the view model by convention.
        /// </summary>
        public RecordPickingView()
        {
            InitializeComponent();
        }

        // A product row's buttons pass the row's product to the view model.
        private void AddClick(object sender, RoutedEventArgs e) => (DataContext as RecordPickingViewModel)?.Add((PickedProduct)((FrameworkElement)sender).DataContext);

        private void UpdateClick(object sender, RoutedEventArgs e) => (DataContext as RecordPickingViewModel)?.Update((PickedProduct)((FrameworkElement)sender).DataContext);
    }
}
