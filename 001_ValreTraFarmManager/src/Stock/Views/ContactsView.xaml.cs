using System.Windows;
using System.Windows.Controls;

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
    }
}
