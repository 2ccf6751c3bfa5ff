/*
 * Code-behind for the packaging screen that passes each row button's click to the
 * PackagingViewModel set as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Packaging.Data;

namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// Interaction logic for PackagingView.xaml
    /// </summary>
    public partial class PackagingView : UserControl
    {
        public PackagingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is not a PackagingViewModel, and then the handlers below do
        /// nothing.
        /// </summary>
        private PackagingViewModel ViewModel
        {
            get { return DataContext as PackagingViewModel; }
        }

        /// <summary>
        /// The row's buttons act on the packaging or link the row shows.
        /// </summary>
        private void AddProduct(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the row's item; a non-PackagingData item makes the cast
            // throw.
            ViewModel?.AddProduct((PackagingData)((FrameworkElement)sender).DataContext);
        }

        private void UpdateLink(object sender, RoutedEventArgs e)
        {
            // Same pattern for a product link row, which is handed to UpdateLink.
            ViewModel?.UpdateLink((PackagingProductLinkData)((FrameworkElement)sender).DataContext);
        }

        private void RemoveLink(object sender, RoutedEventArgs e)
        {
            ViewModel?.RemoveLink((PackagingProductLinkData)((FrameworkElement)sender).DataContext);
        }
    }
}
