using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// Interaction logic for ContentView.xaml
    /// </summary>
    public partial class ContentView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public ContentView()
        {
            InitializeComponent();
        }
    }
}
