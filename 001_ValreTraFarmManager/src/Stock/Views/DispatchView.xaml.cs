using Caliburn.Micro;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for DispatchView.xaml
    /// </summary>
    public partial class DispatchView : UserControl
    {
        public DispatchView()
        {
            // Creates the named buttons, which Caliburn.Micro's naming conventions bind to the
            // view model's same-named actions.
            InitializeComponent();
        }
    }
}
