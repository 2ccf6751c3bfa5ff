/*
 * Signs a registered device back in. Start loads the stored registration and shows the view with
 * its farm GUID. SignIn sends the stored device GUID, farm GUID and credentials to the server for
 * authentication. On an OK reply with no error, it reloads the registration and compares the
 * entered PIN with the stored device PIN, ignoring surrounding whitespace and case. A match
 * publishes SignInSuccess, and any other outcome reports failure to the view.
 */
using System;
using ValreTra.FarmManager.Client;
using Shell = ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Shell.Controllers
{
    public class SignInController : Controller<ISignInView>
    {
        private RegistrationResponse registration;
        private readonly IRegistrationService registrationService;
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator eventAggregator;

        public SignInController(IRegistrationService registrationService, IRequestDispatcher dispatcher, IEventAggregator eventAggregator)
        {
            this.registrationService = registrationService;
            this.dispatcher = dispatcher;
            this.eventAggregator = eventAggregator;
        }

        public void Start()
        {
            this.registration = registrationService.LoadRegistrationResponse(false);

            this.View.Show(this.registration.FarmGuid);
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            this.View.SignIn = this.SignIn;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            this.View.SignIn = null;
        }

        private void SignIn(string pin)
        {
            // The typed PIN is not part of this request; it is only checked locally after the
            // server accepts the stored credentials.
            var request = new AuthenticateRequest
            {
                DeviceGuid = registration.DeviceGuid,
                FarmGuid = registration.FarmGuid,
                Username = registration.Username,
                Password = registration.Password
            };

            dispatcher.Execute<AuthenticateRequest, AuthenticateResponse>(request, (re, resp, ex) => 
            {
                if(ex == null && resp != null && resp.Status == LoginResult.OK)
                {
                    // The registration is reloaded rather than taken from the field, so the PIN
                    // compared is the one stored when the reply arrives.
                    registration = registrationService.LoadRegistrationResponse(false);

                    // A typed " 1234 " matches a stored "1234" after trimming, and
                    // OrdinalIgnoreCase also matches letters that differ only in case.
                    if(pin.Trim().Equals(registration.DevicePin.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        eventAggregator.Publish(new SignInSuccess());
                        return;
                    }
                }

                // Reached on an error, a null reply, a non-OK status or a PIN mismatch; success
                // returns before this line.
                View.HandleSignInComplete(false);
            });
        }
    }
}
