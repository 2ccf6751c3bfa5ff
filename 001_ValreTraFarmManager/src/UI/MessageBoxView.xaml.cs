using System.Windows.Controls;

namespace ValreTra.FarmManager.UI
{
    /// <summary>
    /// Interaction logic for MessageBoxView.xaml
    /// </summary>
    public partial class MessageBoxView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public MessageBoxView()
        {
            InitializeComponent();
        }
    }
}
