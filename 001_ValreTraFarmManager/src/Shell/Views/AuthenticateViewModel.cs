/*
 * Presents a password prompt as a modal and reports the outcome through a callback. The three Show
 * methods store the expected password and the callback, then open the modal; PerformAuthenticate
 * or PerformCancel close it and invoke that callback. When no password is configured the callback
 * gets true at once and no modal appears.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;
using System;

namespace ValreTra.FarmManager.Shell.Views
{
    public class AuthenticateViewModel : ModalViewModelBase, IAuthenticateView
    {
        private string title;

        public string Title
        {
            get => title;
            set
            {
                title = value;
                NotifyOfPropertyChange("Title");
            }
        }

        private readonly IFarmService farmService;
        public AuthenticateViewModel()
        {
            // Loads the farm service on first use so Farm and its level passwords can be read by
            // the Show methods.
            farmService = ServiceLocator.Current.GetInstance<IFarmService>();
            if (!farmService.IsLoaded)
                farmService.Load();
        }

        public void ShowLevel1(Action<bool> authenticated, bool resetContentPanel = true)
        {
            // No loaded farm or a blank Level 1 password means the level is open.
            if (farmService.Farm == null || string.IsNullOrWhiteSpace(farmService.Farm.Level1Password))
            {
                authenticated(true);
                return;
            }
            this.authenticated = authenticated;
            requiredPassword = farmService.Farm.Level1Password;

            Title = "Level 1";
            // Clears any text left from an earlier prompt.
            Password = null;

            if (resetContentPanel)
                shell.ResetContentPanel(true);
            shell.ShowInModal(this);
        }

        /// <summary>
        /// Unlike the other two Show methods, this one never resets the content panel.
        /// </summary>
        public void ShowLevel2(Action<bool> authenticated)
        {
            if (farmService.Farm == null || string.IsNullOrWhiteSpace(farmService.Farm.Level2Password))
            {
                authenticated(true);
                return;
            }
            this.authenticated = authenticated;
            requiredPassword = farmService.Farm.Level2Password;

            Title = "Level 2";
            Password = null;

            shell.ShowInModal(this);
        }

        public void Show(Action<bool> authenticated, string password, bool resetContentPanel = true)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                authenticated(true);
                return;
            }
            this.authenticated = authenticated;
            requiredPassword = password;

            Title = "Password";
            Password = null;

            if (resetContentPanel)
                shell.ResetContentPanel(true);
            shell.ShowInModal(this);
        }

        private string requiredPassword;
        private Action<bool> authenticated;

        public string Password
        {
            get => password;
            set
            {
                password = value;
                NotifyOfPropertyChange("Password");
                NotifyOfPropertyChange("CanPerformAuthenticate");
            } 
        }
        string password;

        public bool CanPerformAuthenticate
        {
            // Derived from Password; assignments are ignored.
            get => !string.IsNullOrWhiteSpace(Password);
            set
            {
                // no-op
            }
        }

        public void PerformAuthenticate()
        {
            // The modal closes before the comparison, so a wrong password also ends the prompt;
            // the caller gets false and must show it again.
            shell.CloseModalView(true);
            // Ordinal, case-sensitive comparison: "Secret" does not match "secret".
            var success = string.Equals(requiredPassword, password);
            if (!success)
                MessageHud.ShowToast("Incorrect Password");
            authenticated(success);
        }

        public void PerformCancel()
        {
            shell.CloseModalView(true);
            authenticated(false);
        }
    }
}
