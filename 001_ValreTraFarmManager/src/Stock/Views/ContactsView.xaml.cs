using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for ContactsView.xaml
    /// </summary>
    public partial class ContactsView : UserControl
    {
        /// <summary>
        /// Builds the contacts view from its markup.
        /// </summary>
        public ContactsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A row's Remove button hands its contact to the view model.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e) =>
            (DataContext as ContactsViewModel)?.Remove(((FrameworkElement)sender).DataContext as ContactData);
    }
}
