using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for UpdateContactView.xaml
    /// </summary>
    public partial class UpdateContactView : UserControl
    {
        public UpdateContactView()
        {
            InitializeComponent();
        }
    }
}
