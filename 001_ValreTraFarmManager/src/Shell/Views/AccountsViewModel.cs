/*
 * Drives the account picker: it lists accounts, opens one, and runs the add-account form that
 * checks credentials and registers a device. Opening an account is guarded by a system-wide named
 * Mutex keyed on the account Guid; the held mutex is parked in App.selectedAccountMutex, and
 * probes that create and at once dispose a mutex of the same name decide whether Open and
 * registration are enabled. Credential checks go through the Authorise callback after a typing
 * pause, and the host reports back through HandleAuthenticationResponse, HandleAccountAdded,
 * HandleRegistrationFailed and UnableToSelectAccount.
 */
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace ValreTra.FarmManager.Shell.Views
{
    public class AccountsViewModel : ViewModelBase, IAccountsView
    {
        public void Show(IEnumerable<IAccount> farms)
        {
            // A null list leaves Accounts empty and the view is not shown.
            if (SetFarms(farms))
                return;

            shell.ShowInFullPanel(this);
        }

        private bool SetFarms(IEnumerable<IAccount> farms)
        {
            // Returns true only for a null list, after clearing; Reset ignores the result.
            Accounts.Clear();
            if (farms == null)
                return true;
            foreach (var account in farms)
                Accounts.Add(account);
            return false;
        }

        public void Add()
        {
            IsAdding = true;
        }

        /// <summary>
        /// Opens the server settings. No account is selected yet, so the route is run directly
        /// rather than through the Navigator's permission check.
        /// </summary>
        public void ServerSettings()
        {
            Routing.GetRouteInfo("Shell/Settings/Show").Execute();
        }

        bool canOpen;
        public bool CanOpen
        {
            get { return canOpen; }
            set
            {
                if (value == canOpen)
                    return;
                canOpen = value;
                NotifyOfPropertyChange(() => CanOpen);
            }
        }

        public void Open()
        {
            var account = SelectedAccount;
            SelectedAccount = null;
            if (account == null)
                return;
            // The out flag is true only when no mutex of this name already existed, so an account
            // held by this or another process is not opened; a granted mutex stays alive in
            // App.selectedAccountMutex until one of the handlers below disposes it.
            var mutex = new Mutex(true, account.Guid.ToString(), out var owned);
            if (account != null && owned)
            {
                App.selectedAccountMutex = mutex;
                Select?.Invoke(account);
            }
            else
            {
                mutex.Dispose();
            }
        }

        bool isAdding;
        public bool IsAdding
        {
            get { return isAdding; }
            set
            {
                // Any assignment, even an unchanged one, drops the current selection.
                SelectedAccount = null;
                if (value == isAdding)
                    return;
                isAdding = value;
                NotifyOfPropertyChange(() => IsAdding);
                NotifyOfPropertyChange(() => IsNotAdding);
            }
        }
        public bool IsNotAdding
        {
            get { return !isAdding; }
            // The assigned value is ignored; only change notifications are raised.
            set
            {
                NotifyOfPropertyChange(() => IsAdding);
                NotifyOfPropertyChange(() => IsNotAdding);
            }
        }

        IAccount selectedAccount;
        public IAccount SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                if (Equals(value, selectedAccount))
                    return;
                selectedAccount = value;
                NotifyOfPropertyChange(() => SelectedAccount);
                if (selectedAccount == null)
                    CanOpen = false;
                else
                {
                    // Probe: a mutex created here and disposed at once tells whether some holder
                    // already has the account open; if so CanOpen stays false.
                    new Mutex(true, selectedAccount.Guid.ToString(), out var owned).Dispose();
                    CanOpen = owned;
                }
            }
        }

        /// <summary>
        /// Set by the host; Authorise receives username and password, Register receives account
        /// name and device pin.
        /// </summary>
        public Action<IAccount> Select { get; set; }
        public Action<string, string> Authorise { get; set; }
        public Action<string, string> Register { get; set; }
        public bool Busy { get; set; }

        public ObservableCollection<IAccount> Accounts { get; } = new ObservableCollection<IAccount>();

        public void Reset(IEnumerable<IAccount> farms)
        {
            SetFarms(farms);

            IsAdding = false;
        }

        Guid? accountId;

        public void HandleAuthenticationResponse(AuthoriseResponse resp)
        {
            // A failed response clears accountId and, like an empty Guid, leaves ValidCredentials
            // false.
            accountId = resp.Success ? (Guid?)resp.FarmGuid : null;
            if (resp.Success && accountId is Guid id && id != Guid.Empty)
            {
                // Credentials for an account already held by a mutex count as invalid, so an
                // account that is open cannot be added again.
                new Mutex(true, accountId.ToString(), out var owned).Dispose();
                ValidCredentials = resp.Success && owned;
            }
            else
                ValidCredentials = false;
                        
            NotifyOfPropertyChange("CanRegisterDevice");
        }

        public void HandleRegistrationFailed()
        {
            App.selectedAccountMutex?.Dispose();
            App.selectedAccountMutex = null;
            MessageHud.ShowToast("Failed to authenticate, check username and password");
        }
        public bool HandleAccountAdded(IAccount account)
        {
            // Any mutex from an earlier selection is released before taking the one for the new
            // account.
            App.selectedAccountMutex?.Dispose();
            App.selectedAccountMutex = null;

            var mutex = new Mutex(true, account.Guid.ToString(), out var owned);
            if (owned)
            {
                App.selectedAccountMutex = mutex;
                return true;
            }
            else
            {
                mutex.Dispose();
                MessageHud.ShowToast("Failed to open added account");
                return false;
            }
        }

        public void UnableToSelectAccount()
        {
            SelectedAccount = null;
            App.selectedAccountMutex?.Dispose();
            App.selectedAccountMutex = null;
            MessageBox.Show("Unable to open account - is it already open?", "Unable to open");
        }

        public void CancelRegisterDevice()
        {
            IsAdding = false;
        }

        public bool ValidCredentials { get; private set; }

        /// <summary>
        /// Recomputed on each read, so every setter that affects it raises its change notification.
        /// </summary>
        public bool CanRegisterDevice => VerifyCanRegister();

        public string AccountName
        {
            get => accountName;
            set
            {
                accountName = value;
                NotifyOfPropertyChange("AccountName");
                NotifyOfPropertyChange("CanRegisterDevice");
            }
        }
        string accountName;

        public string Username
        {
            get => username;
            set
            {
                username = value;
                NotifyOfPropertyChange("Username");
                NotifyOfPropertyChange("CanRegisterDevice");
                ValidateCredentials();
            }
        }
        private string username;

        public string Password
        {
            get => password;
            set
            {
                password = value;
                NotifyOfPropertyChange("Password");
                NotifyOfPropertyChange("CanRegisterDevice");
                ValidateCredentials();
            }
        }
        private string password;

        public string DevicePin
        {
            get => devicePin;
            set
            {
                devicePin = value;
                NotifyOfPropertyChange("DevicePin");
                NotifyOfPropertyChange("CanRegisterDevice");
            }
        }
        private string devicePin;

        public string ConfirmDevicePin
        {
            get => confirmDevicePin;
            set
            {
                confirmDevicePin = value;
                NotifyOfPropertyChange("ConfirmDevicePin");
                NotifyOfPropertyChange("CanRegisterDevice");
            }
        }
        private string confirmDevicePin;


        private bool VerifyCanRegister()
        {
            if (string.IsNullOrWhiteSpace(accountName))
                return false;
            if (string.IsNullOrWhiteSpace(username))
                return false;
            if (string.IsNullOrWhiteSpace(password))
                return false;
            if (string.IsNullOrWhiteSpace(devicePin))
                return false;
            if (string.IsNullOrWhiteSpace(confirmDevicePin))
                return false;
            // Example: all five fields filled and pins "1234" and "1234", but no successful
            // authentication response yet, gives false.
            return ValidCredentials && devicePin.Equals(confirmDevicePin);
        }

        System.Threading.Timer timer;
        /// <summary>
        /// Debounces credential checks: each change to Username or Password cancels the pending
        /// timer and, if both are filled, starts a one-shot 3000 ms timer. The values are captured
        /// now, so the check uses what was typed when the pause began.
        /// </summary>
        private void ValidateCredentials()
        {
            var user = username;
            var pass = password;

            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(pass))
                return;

            // The timer callback runs on a thread-pool thread, so the Authorise call is posted
            // back to the context captured here, normally the UI thread.
            var context = SynchronizationContext.Current;

            timer = new System.Threading.Timer((o) =>
            {
                var auth = Authorise;
                if (auth != null)
                {
                    context.Post((ignore2) =>
                    {
                        auth(user, pass);
                    }, null);
                }
            });
            timer.Change(3000, Timeout.Infinite);
        }

        public void RegisterDevice()
        {
            // Clearing ValidCredentials disables the register command until a new authentication
            // response arrives, blocking a second submit.
            this.ValidCredentials = false;
            this.NotifyOfPropertyChange("CanRegisterDevice");
            var reg = Register;
            reg?.Invoke(accountName, devicePin);
        }
    }
}
