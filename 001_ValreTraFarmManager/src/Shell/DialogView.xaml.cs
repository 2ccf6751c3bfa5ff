using System.Windows.Controls;

namespace ValreTra.FarmManager.Shell
{
    /// <summary>
    /// Interaction logic for DialogView.xaml
    /// </summary>
    public partial class DialogView : UserControl
    {
        /// <summary>
        /// Creates the view from its XAML.
        /// </summary>
        public DialogView()
        {
            InitializeComponent();
        }
    }
}
