/*
 * Drives the main shell window through three navigation controllers (navigation panel, content
 * panel and a full-screen overlay) plus a dialog manager for modals. Callers pass views to the
 * Show methods, which forward only views that are also screens, and the Reset methods clear the
 * panels. Title and icon come from Brand.Current at construction. An AccountSelected event,
 * delivered on the UI thread, replaces the title with the selected account's name. ShowingDialog
 * tracks whether any modal is open, for binding.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Extensions;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.UI;
using IEventAggregator = ValreTra.FarmManager.Infrastructure.Events.IEventAggregator;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ValreTra.FarmManager
{
    public class ShellViewModel : Screen, IShellWindow, IWpfWindow
    {
        readonly IDialogManager dialogManager;
        readonly IEventAggregator eventAggregator;
        readonly IAccountService accountService;

        /// <summary>
        /// Private holders behind the public read-only panel properties, each assigned once in the
        /// constructor.
        /// </summary>
        NavigationController NavigationController { get; set; }
        NavigationController ContentController { get; set; }
        NavigationController FullScreenController { get; set; }

        public NavigationController FullPanel => FullScreenController;
        public NavigationController NavigationPanel => NavigationController;
        public NavigationController ContentPanel => ContentController;

        public IDialogManager DialogManager { get => dialogManager; }

        string title;
        public string Title
        {
            get { return title; }
            set
            {
                if (value == title) return;
                title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        BitmapImage icon;
        public BitmapImage Icon
        {
            get { return icon; }
            set
            {
                if (Equals(value, icon)) return;
                icon = value;
                NotifyOfPropertyChange(() => Icon);
            }
        }

        public ShellViewModel(IDialogManager dialogManager, IEventAggregator eventAggregator, IAccountService accountService)
        {
            this.dialogManager = dialogManager;
            this.eventAggregator = eventAggregator;
            this.accountService = accountService;

            DisplayName = Brand.Current.AppName;
            Title = DisplayName;

            // Converts the System.Drawing icon into a WPF BitmapImage, which is what the window
            // can bind to.
            Icon = Brand.Current.Icon.ToBitmap().ToBitmapImage();
            // UI-thread delivery is needed because the handler sets bound properties.
            eventAggregator.Subscribe<AccountSelected>(AccountSelected, ThreadOption.UIThread);

            NavigationController = new NavigationController();
            NavigationController.ActivationProcessed += NavigationControllerOnActivationProcessed;

            ContentController = new NavigationController();
            ContentController.ActivationProcessed += ContentControllerOnActivationProcessed;

            FullScreenController = new NavigationController();
            FullScreenController.ActivationProcessed += FullScreenControllerOnActivationProcessed;
        }

        private void AccountSelected(AccountSelected e)
        {
            // If no account is selected or its name is null, the current name is kept. Brand
            // raises its change notice only when the name actually differs.
            Brand.Current.AppName = accountService.GetSelectedAccount()?.Name ?? Brand.Current.AppName;
            DisplayName = Brand.Current.AppName;
            Title = DisplayName;
        }

        private void NavigationControllerOnActivationProcessed(object sender, ActivationProcessedEventArgs activationProcessedEventArgs)
        {
        }

        private void ContentControllerOnActivationProcessed(object sender, ActivationProcessedEventArgs activationProcessedEventArgs)
        {
        }

        private void FullScreenControllerOnActivationProcessed(object sender, ActivationProcessedEventArgs activationProcessedEventArgs)
        {
        }

        

        public void ShowInFullPanel(IView view, bool animated = true)
        {
            // Views that are not IScreen are ignored.
            if (view is IScreen screen)
            {
                FullScreenController.ShowView(screen);
            }
        }

        public void ShowInNavigationPanel(IView view, bool animated = true)
        {
            // Clears the full-screen overlay first so it does not hide the new navigation view. It
            // is cleared even when the view is then ignored.
            FullScreenController.ClearViews(false);

            if (view is IScreen screen)
            {
                NavigationController.ShowView(screen);
            }
        }

        public void ShowInContentPanel(IView view, bool animated = true)
        {
            if (view is IScreen screen)
            {
                ContentController.ShowView(screen);
            }
        }

        public void ShowInModal(IView view, bool animated = true)
        {
            // Set before the dialog opens. A view that does not implement IModalScreen reaches the
            // dialog manager as null.
            ShowingDialog = true;
            DialogManager.ShowAsDialog(view as IModalScreen);
        }

        public void CloseModalView(bool animated = true)
        {
            DialogManager.CloseActiveItemCore();

            // Recomputed from the dialog manager's count rather than set to false, so closing one
            // of two stacked modals leaves it true.
            ShowingDialog = DialogManager.ModalCount > 0;
        }

        public void ResetNavigationPanels(bool animated = true)
        {
            // Clearing the navigation panel always clears the content panel as well. Both pass
            // true to ClearViews, whereas the full-panel paths pass false.
            NavigationController.ClearViews(true);
            ResetContentPanel(animated);
        }

        public void ResetContentPanel(bool animated=true)
        {
            ContentController.ClearViews(true);
        }

        public void ResetFullPanel(bool animated = true)
        {
            FullScreenController.ClearViews(false);
        }

        /// <summary>
        /// True only when the content panel holds more than one view, so there is a view to go back
        /// to.
        /// </summary>
        public bool ContentPanelHasStack => ContentController.Items.Count > 1;

        public void ContentPopBackToView(IScreen screen)
        {
            ContentController.PopToScreen(screen);
        }

        public void Minimise()
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Keeps 200 device-independent pixels of the work area free. A work area 1040 high allows
        /// dialogs 840 high.
        /// </summary>
        public double MaxDialogHeight { get => SystemParameters.WorkArea.Height - 200; }

        private bool showingDialog;
        public bool ShowingDialog
        {
            get { return showingDialog; }
            set
            {
                // Raises the notice even when the value is unchanged.
                showingDialog = value;
                NotifyOfPropertyChange(() => ShowingDialog);
            }
        }

        public int ContentWidth { get; set; }

        public async Task Close()
        {
            // Asks Caliburn to close this screen, which can still be refused by its close guard.
            await TryCloseAsync();
        }
    }
}
