using System.Windows.Controls;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Interaction logic for WorkTypesOverviewView.xaml
    /// </summary>
    public partial class WorkTypesOverviewView : UserControl
    {
        /// <summary>
        /// The list binds by name to WorkTypes and SelectedWorkType, the button to Add.
        /// </summary>
        public WorkTypesOverviewView()
        {
            this.InitializeComponent();
        }
    }
}
