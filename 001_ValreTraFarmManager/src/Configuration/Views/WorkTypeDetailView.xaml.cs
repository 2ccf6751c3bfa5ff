/*
 * Code-behind for the work type detail screen; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Interaction logic for WorkTypeDetailView.xaml
    /// </summary>
    public partial class WorkTypeDetailView : UserControl
    {
        public WorkTypeDetailView()
        {
            this.InitializeComponent();
        }
    }
}
