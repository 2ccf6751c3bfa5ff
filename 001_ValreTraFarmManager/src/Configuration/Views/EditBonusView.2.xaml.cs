using System.Windows.Controls;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Interaction logic for EditBonusView.xaml
    /// </summary>
    public partial class EditBonusView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; buttons bind by name to the model's methods.
        /// </summary>
        public EditBonusView()
        {
            this.InitializeComponent();
        }
    }
}
