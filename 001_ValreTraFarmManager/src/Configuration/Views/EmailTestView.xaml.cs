using System.Windows.Controls;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Interaction logic for EmailTestView.xaml
    /// </summary>
    public partial class EmailTestView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; buttons bind by name to the model's methods.
        /// </summary>
        public EmailTestView()
        {
            this.InitializeComponent();
        }
    }
}
