using System.Windows.Controls;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Interaction logic for EditBreakView.xaml
    /// </summary>
    public partial class EditBreakView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; buttons bind by name to the model's methods.
        /// </summary>
        public EditBreakView()
        {
            this.InitializeComponent();
        }
    }
}
