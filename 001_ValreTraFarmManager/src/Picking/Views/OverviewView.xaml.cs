/*
 * Hosts the view model's Windows Forms browser inside the WPF view whenever the data context
 * becomes an OverviewViewModel; other data contexts are ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
	public partial class OverviewView
    {
        public OverviewView()
		{
			InitializeComponent();
		    DataContextChanged += OverviewViewDataContextChanged;
		}

        private void OverviewViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as OverviewViewModel;
            if (viewModel == null) return;
            windowsFormsHost.Child = viewModel.WebBrowser;
        }
	}
}
