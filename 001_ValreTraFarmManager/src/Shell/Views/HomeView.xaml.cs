using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A module's action button hands its action to the view model.
        /// </summary>
        private void ActionClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is HomeViewModel model && (sender as FrameworkElement)?.DataContext is IHomeAction action)
            {
                model.ActionSelected(action);
            }
        }
    }
}
