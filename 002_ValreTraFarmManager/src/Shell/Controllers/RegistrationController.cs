/*
 * Runs first-time device registration for a farm. The user first authorises with a username and
 * password, which yields the farm GUID, and then enters a device PIN to register this device.
 * Start subscribes to the view's events and loads the stored registration into a field that both
 * handlers change, so Authorise must complete before Register. A successful registration is saved,
 * reported to the view and announced with RegistrationCompleted; a failure only informs the view.
 */
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using System;

namespace ValreTra.FarmManager.Shell.Controllers
{
    public class RegistrationController : Controller<IRegistrationView>
    {
        private readonly IRegistrationService registrationService;
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator eventAggregator;
        private readonly IDeviceInfo deviceInfo;

        /// <summary>
        /// Loaded in Start and updated in place: Authorise writes the credentials and farm GUID,
        /// and Register adds the device fields. Both handlers dereference it, so Start must have
        /// loaded a non-null value first.
        /// </summary>
        private RegistrationResponse registrationResponse;

        public RegistrationController(IRegistrationService registrationService, IRequestDispatcher dispatcher, 
                                      IEventAggregator eventAggregator, IDeviceInfo deviceInfo)
        {
            this.registrationService = registrationService;
            this.dispatcher = dispatcher;
            this.eventAggregator = eventAggregator;
            this.deviceInfo = deviceInfo;
        }

        public void Start()
        {
            // Handlers are attached here and removed in BeforeViewDestroy, so the view no longer
            // calls into this controller after it is destroyed.
            View.Authorise += Authorise;
            View.Register += Register;

            registrationResponse = registrationService.LoadRegistrationResponse(false);

            View.Show();
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.Authorise -= Authorise;
            View.Register -= Register;
        }

        /// <summary>
        /// Pin is the pin they use to get into the app
        /// </summary>
        /// <param name="devicePin"></param>
        private void Register(string devicePin)
        {
            // The farm GUID and credentials come from the earlier Authorise, while the device GUID
            // is new on each attempt.
            var request = new Service.RegisterRequest
            {
                FarmGuid = registrationResponse.FarmGuid,
                DeviceGuid = Guid.NewGuid(),
                DevicePin = devicePin,
                DeviceName = deviceInfo.Name,
                Username = registrationResponse.Username,
                Password = registrationResponse.Password
            };

            registrationResponse.DeviceName = request.DeviceName;
            registrationResponse.DevicePin = devicePin;
            registrationResponse.DeviceGuid = request.DeviceGuid;
            // The record is changed before the reply is known; on failure it stays changed in
            // memory but is not saved.
            registrationResponse.Status = RegistrationStatus.Pending;

            dispatcher.Execute<Service.RegisterRequest, RegisterResponse>(request, (req, resp, ex) =>
            {
                if (resp.Success)
                {
                    // Saving first means the stored record is already written by the time the view
                    // and RegistrationCompleted subscribers react.
                    registrationService.SaveRegistrationResponse(registrationResponse);

                    View.HandleRegistrationComplete(true);

                    eventAggregator.Publish(new RegistrationCompleted());
                }
                else
                {
                    View.HandleRegistrationComplete(false);
                }
            });
        }

        /// <summary>
        /// This is the username and password they use to get the license into the app.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        private void Authorise(string username, string password)
        {
            var request = new AuthoriseRequest();
            request.Username = username;
            request.Password = password;

            // Unlike the accounts flow, the loaded record is updated rather than replaced, so any
            // fields it already had are kept.
            registrationResponse.Username = username;
            registrationResponse.Password = password;

            dispatcher.Execute<AuthoriseRequest, AuthoriseResponse>(request, (req, resp, ex) => 
            {
                // Stored for the following Register call; the view decides from the response what
                // to show next.
                registrationResponse.FarmGuid = resp.FarmGuid;

                View.HandleAuthenticationResponse(resp);
            });
        }
    }
}
