using System.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for CycleHomeView.xaml
    /// </summary>
    public partial class CycleHomeView : UserControl
    {
        /// <summary>
        /// Code behind only; button names bind to same named methods on its view model.
        /// </summary>
        public CycleHomeView()
        {
            InitializeComponent();
        }
    }
}
