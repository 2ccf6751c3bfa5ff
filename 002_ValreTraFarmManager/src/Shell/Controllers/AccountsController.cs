/*
 * Drives the account picker. It lists stored accounts and lets the user sign in with a username
 * and password, register this device against the farm that comes back, and select a farm account.
 * Selecting an account first points the application's data, cache, bundle and logs folders at a
 * per-farm directory, then loads the stored registration. The selection goes ahead only if that
 * registration is not marked Missing and SetSelectedAccount succeeds. Authorise must run before
 * Register, because Register reads the farm GUID, username and password that Authorise left in the
 * shared registrationResponse field.
 */
using System;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;
using Shell = ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure.Events;
using System.IO;

namespace ValreTra.FarmManager.Shell.Controllers
{
    public class AccountsController : Controller<IAccountsView>
    {
        private readonly IAccountService accountService;
        private readonly IRequestDispatcher requestDispatcher;
        private readonly IDeviceInfo deviceInfo;
        private readonly IRegistrationService registrationService;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Shared by Authorise and Register. Authorise replaces it with a new object holding the
        /// credentials and, once the reply arrives, the farm GUID. Register adds the device details
        /// and saves it on success. It is null until Authorise first runs.
        /// </summary>
        private RegistrationResponse registrationResponse;
        
        public AccountsController(IAccountService accountService,
            IRequestDispatcher requestDispatcher,
            IDeviceInfo deviceInfo,
            IRegistrationService registrationService,
            IEventAggregator eventAggregator)
        {
            // Each dependency is checked here, so a missing one fails at construction rather than
            // later inside a callback.
            if (accountService == null) throw new ArgumentNullException("accountService");
            if (requestDispatcher == null) throw new ArgumentNullException("requestDispatcher");
            if (deviceInfo == null) throw new ArgumentNullException("deviceInfo");
            if (registrationService == null) throw new ArgumentNullException("registrationService");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");

            this.accountService = accountService;
            this.requestDispatcher = requestDispatcher;
            this.deviceInfo = deviceInfo;
            this.registrationService = registrationService;
            this.eventAggregator = eventAggregator;
        }

        public void Start()
        {
            var accounts = this.accountService.GetAvailableAccounts();

            this.View.Show(accounts);
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            // The view raises user actions through these delegate properties, so they can only be
            // wired once the view exists; Authorise and Register are cleared again in
            // BeforeViewDestroy.
            this.View.Authorise = this.Authorise;
            this.View.Register = this.Register;
            this.View.Select = this.SelectAccount;
        }

        private void SelectAccount(IAccount account)
        {
            // Folders are switched to this farm before the registration load, so any
            // ApplicationFolders lookup made from here on resolves to the farm's own directories.
            SetAccountDirectory(account);

            var response = registrationService.LoadRegistrationResponse(true);

            // A null response does not equal Missing and falls through to the selection attempt;
            // only an explicit Missing status stops here.
            if(response?.Status == RegistrationStatus.Missing)
            {
                View.UnableToSelectAccount();
                return;
            }

            if(this.accountService.SetSelectedAccount(account))
            {
                // The view is closed before AccountSelected is published, so subscribers react
                // after the picker is gone.
                this.View.Close();

                this.eventAggregator.Publish(new AccountSelected());
                return;
            }

            this.View.UnableToSelectAccount();
        }

        /// <summary>
        /// Builds root/&lt;farm guid&gt;/data, cache, bundle and logs, creates each one
        /// (CreateDirectory does nothing if the directory already exists) and registers the paths
        /// globally; for a root R and GUID g, AppFolder.Data becomes R/g/data.
        /// </summary>
        private static void SetAccountDirectory(IAccount account)
        {
            var farmId = account.Guid.ToString();
            var rootFolderPath = ApplicationFolders.Get(AppFolder.Root);

            var dataFolderPath = System.IO.Path.Combine(rootFolderPath, farmId, "data");
            var cacheFolderPath = System.IO.Path.Combine(rootFolderPath, farmId, "cache");
            var bundleFolderPath = System.IO.Path.Combine(rootFolderPath, farmId, "bundle");
            var logsFolderPath = System.IO.Path.Combine(rootFolderPath, farmId, "logs");

            Directory.CreateDirectory(dataFolderPath);
            Directory.CreateDirectory(cacheFolderPath);
            Directory.CreateDirectory(bundleFolderPath);
            Directory.CreateDirectory(logsFolderPath);

            ApplicationFolders.Set(AppFolder.Data, dataFolderPath);
            ApplicationFolders.Set(AppFolder.Cache, cacheFolderPath);
            ApplicationFolders.Set(AppFolder.Bundle, bundleFolderPath);
            ApplicationFolders.Set(AppFolder.Logs, logsFolderPath);
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            this.View.Authorise = null;
            this.View.Register = null;
        }

        private void Authorise(string username, string password)
        {
            this.View.Busy = true;
            
            var request = new AuthoriseRequest();
            request.Username = username;
            request.Password = password;

            // A new object is created on every attempt, which discards device details from any
            // earlier attempt.
            registrationResponse = new RegistrationResponse();
            registrationResponse.Username = username;
            registrationResponse.Password = password;

            // The reply is handled in the callback, which clears Busy, stores the farm GUID for a
            // later Register call and passes the response to the view.
            this.requestDispatcher.Execute<AuthoriseRequest, AuthoriseResponse>(request, (req, resp, ex) =>
            {
                this.View.Busy = false;
                
                registrationResponse.FarmGuid = resp.FarmGuid;

                this.View.HandleAuthenticationResponse(resp);
            });
        }

        private void Register(string farmName, string devicePin)
        {
            this.View.Busy = true;

            var request = new Service.RegisterRequest();
            request.FarmGuid = registrationResponse.FarmGuid;
            // A new device GUID is generated on each attempt, and the same value goes into both
            // the request and the stored registration so that both refer to one device.
            request.DeviceGuid = Guid.NewGuid();
            request.DevicePin = devicePin;
            request.DeviceName = this.deviceInfo.Name;
            request.Username = registrationResponse.Username;
            request.Password = registrationResponse.Password;

            registrationResponse.DeviceName = request.DeviceName;
            registrationResponse.DevicePin = devicePin;
            registrationResponse.DeviceGuid = request.DeviceGuid;
            // Marked Pending before the reply arrives; this is the status that gets saved if the
            // server accepts the registration.
            registrationResponse.Status = RegistrationStatus.Pending;

            this.requestDispatcher.Execute<Service.RegisterRequest, RegisterResponse>(request, (req, resp, ex) =>
            {
                this.View.Busy = false;

                if (resp.Success)
                {
                    var account = new Account
                    {
                        Guid = request.FarmGuid,
                        Name = farmName
                    };

                    accountService.AddAccount(account);

                    // Saving comes before SelectAccount because SelectAccount loads the
                    // registration and refuses a Missing one. If the view declines the account,
                    // the list is refreshed instead.
                    if (this.View.HandleAccountAdded(account))
                    {
                        SetAccountDirectory(account);

                        this.registrationService.SaveRegistrationResponse(this.registrationResponse);

                        this.SelectAccount(account);
                        return;
                    }

                    // The account has already been added, so the refreshed list includes it even
                    // though it was not selected.
                    this.View.Reset(this.accountService.GetAvailableAccounts());
                }
                else
                {
                    this.View.HandleRegistrationFailed();
                }
            });
        }
    }
}
