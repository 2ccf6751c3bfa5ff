using System.Windows.Controls;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    ///     Interaction logic for EditBonusView.xaml
    /// </summary>
    public partial class EditBonusView : UserControl
    {
        /// <summary>
        /// Save, Delete and Cancel are bound by name to methods of the same names.
        /// </summary>
        public EditBonusView()
        {
            InitializeComponent();
        }
    }
}
