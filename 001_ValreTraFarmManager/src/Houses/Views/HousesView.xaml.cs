using Caliburn.Micro;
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
        public HousesView()
        {
            InitializeComponent();
        }
    }
}
