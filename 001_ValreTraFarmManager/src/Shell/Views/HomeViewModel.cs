/*
 * Hosts the home screen: Show places this view in the navigation panel and the shared
 * ContentViewModel in the content panel, then listens for update-service status events until
 * Close. Home actions from modules are run through ActionSelected.
 */
using ValreTra.FarmManager.Core;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.UI;
using System.Collections.Generic;
using System.Windows;

namespace ValreTra.FarmManager.Shell.Views
{
    public class HomeViewModel : ViewModelBase, IHomeView
    {
        private readonly IEventAggregator aggregator;

        public HomeViewModel(IEventAggregator aggregator)
        {
            this.aggregator = aggregator;
        }

        private List<IHomeAction> actions;
        public List<IHomeAction> Actions
        {
            get { return actions; }
            set
            {
                actions = value;
                NotifyOfPropertyChange("Actions");
            }
        }

        public override void Show()
        {
            shell.ShowInNavigationPanel(this);
            var cv = ServiceLocator.Current.GetInstance<ContentViewModel>();
            shell.ShowInContentPanel(cv);
            base.Show();

            // Delivered on the UI thread, which the MessageBox in UpdateComplete needs; Close
            // removes the same handler.
            aggregator.Subscribe<UpdateServiceStatus>(UpdateComplete, ThreadOption.UIThread);

        }

        public void ActionSelected(IHomeAction selectedAction)
        {
            selectedAction.Execute();
        }

        public override void Close()
        {
            base.Close();

            // Unsubscribing after base.Close stops status messages once the home screen is gone.
            aggregator.Unsubscribe<UpdateServiceStatus>(UpdateComplete);
        }

        private void UpdateComplete(UpdateServiceStatus completed)
        {
            // Only an Updated status is reported; other statuses are ignored.
            if (completed.UpdateStatus == UpdateStatus.Updated)
            {
                MessageBox.Show("A new version has been installed. Restart the app to use the new version.", "Updated");
            }
        } 
    }
}
