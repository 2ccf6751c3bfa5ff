using Caliburn.Micro;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Shell
{
    /// <summary>
    /// Keeps the shell's modal screens as a stack: the newest one is shown, and closing it brings
    /// back the one below. The back and close buttons follow the screen on top.
    /// </summary>
    public class DialogViewModel : Conductor<IScreen>.Collection.OneActive, IDialogManager
    {
        readonly Dictionary<IScreen, Action<IScreen>> backActions = new Dictionary<IScreen, Action<IScreen>>();

        public void ShowAsModalDialog(IModalScreen dialogModel)
        {
            // A modal dialog is left only through its own buttons.
            ShowAsDialog(dialogModel, null);
            BackButton = false;
            CloseButton = false;
        }

        public void ShowAsDialog(IModalScreen dialogModel)
        {
            ShowAsDialog(dialogModel, null);
        }

        public void ShowAsDialog(IModalScreen dialogModel, Action<IScreen> dialogBackAction)
        {
            // ShowInModal hands over null for a view that isn't a modal screen; nothing is shown.
            if (!(dialogModel is IScreen screen))
                return;

            backActions[screen] = dialogBackAction;
            ActivateItemAsync(screen);
        }

        bool backButton;
        public bool BackButton
        {
            get { return backButton; }
            set
            {
                backButton = value;
                NotifyOfPropertyChange(() => BackButton);
            }
        }

        bool closeButton;
        public bool CloseButton
        {
            get { return closeButton; }
            set
            {
                closeButton = value;
                NotifyOfPropertyChange(() => CloseButton);
            }
        }

        public void CloseActiveItemCore()
        {
            var screen = ActiveItem;
            if (screen == null)
                return;

            backActions.Remove(screen);
            DeactivateItemAsync(screen, true);
        }

        public int ModalCount => Items.Count;

        /// <summary>
        /// Bound to the Back button: hands the screen on top to the action it was shown with.
        /// </summary>
        public void Back()
        {
            var screen = ActiveItem;
            if (screen != null && backActions.TryGetValue(screen, out var action))
                action?.Invoke(screen);
        }

        /// <summary>
        /// Bound to the close button. Goes through the shell, so that it knows when the last dialog
        /// has gone.
        /// </summary>
        public void CloseDialog()
        {
            ServiceLocator.Current.GetInstance<IShellWindow>().CloseModalView(true);
        }

        protected override void OnActivationProcessed(IScreen item, bool success)
        {
            base.OnActivationProcessed(item, success);

            var modal = ActiveItem as IModalScreen;
            BackButton = modal != null && modal.BackButton;
            CloseButton = modal != null && modal.CloseButton;
        }
    }
}
