/*
 * Code-behind for the wages view: its constructor loads the XAML-defined content, and the view
 * adds no other behaviour.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for WagesView.xaml
    /// </summary>
    public partial class WagesView : UserControl
    {
        System.ComponentModel.INotifyPropertyChanged changed;

        public WagesView()
        {
            InitializeComponent();
        }
    }
}
