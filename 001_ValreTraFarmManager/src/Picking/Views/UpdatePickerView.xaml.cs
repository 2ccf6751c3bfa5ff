using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
    {
    /// <summary>
    /// Interaction logic for UpdatePickerView.xaml
    /// </summary>
    public partial class UpdatePickerView : UserControl
        {
        public UpdatePickerView()
            {
            // Loads the XAML, creating the picker's fields and the Cancel, Delete and Save buttons
            // that Caliburn.Micro binds by name.
            InitializeComponent();
            }
        }
    }
