/*
 * Code-behind for the packaging stock editor control; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// Interaction logic for UpdatePackagingStockView.xaml
    /// </summary>
    public partial class UpdatePackagingStockView : UserControl
    {
        public UpdatePackagingStockView()
        {
            InitializeComponent();
        }
    }
}
