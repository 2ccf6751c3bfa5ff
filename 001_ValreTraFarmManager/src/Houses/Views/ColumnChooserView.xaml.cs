using System.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for ColumnChooserView.xaml
    /// </summary>
    public partial class ColumnChooserView : UserControl
    {
        public ColumnChooserView()
        {
            InitializeComponent();
        }
    }
}
