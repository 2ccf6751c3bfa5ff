using System.Collections.Generic;
using System.Windows.Controls;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for CycleHomeFilterView.xaml
    /// </summary>
    public partial class CycleHomeFilterView : UserControl
    {
        /// <summary>
        /// Code behind for the filter panel; the Back button name binds to the view model's Back
        /// method by convention.
        /// </summary>
        public CycleHomeFilterView()
        {
            InitializeComponent();
        }

        // The lists' selections go into the view model's selected houses and compost suppliers;
        // each change there publishes the filter.
        private void SelectedHouses(object sender, SelectionChangedEventArgs e) => Copy(e, (DataContext as CycleHomeFilterViewModel)?.SelectedHouses);

        private void SelectedSuppliers(object sender, SelectionChangedEventArgs e) => Copy(e, (DataContext as CycleHomeFilterViewModel)?.SelectedSuppliers);

        private static void Copy<T>(SelectionChangedEventArgs e, ICollection<T> selected)
        {
            if (selected == null) return;
            foreach (T item in e.RemovedItems) selected.Remove(item);
            foreach (T item in e.AddedItems) selected.Add(item);
        }
    }
}
