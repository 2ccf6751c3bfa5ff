/*
 * Runs the device registration form: username and password are checked through the Authorise event
 * after a one-second typing pause, the host answers with HandleAuthenticationResponse, and
 * RegisterDevice raises Register with the device pin once all fields are filled and the pins
 * match. HandleRegistrationComplete closes the view on success or re-enables the form on failure.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using System.Windows;
using ValreTra.FarmManager.UI;
using System.Threading;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Shell.Views
{
    public class RegistrationViewModel : ViewModelBase, IRegistrationView
    {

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

        public override void Show()
        {
            shell.ShowInFullPanel(this);
            base.Show();
        }

        public bool CanRegisterDevice => VerifyCanRegister();

        System.Threading.Timer timer;

        /// <summary>
        /// Each change to Username or Password disposes the pending timer; when both are non-blank
        /// a new one-shot timer fires after 1000 ms with the values captured at this moment, so
        /// rapid typing triggers only one check.
        /// </summary>
        private void ValidateCredentials()
        {
            var user = username;
            var pass = password;
            
            if(timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            
            if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(pass))
                return;

            // The timer callback runs off the UI thread, so the Authorise handlers are posted to
            // the context captured here.
            var context = SynchronizationContext.Current;

            timer = new System.Threading.Timer((o) => {
                // Copying the event into a local means the handlers read here are the ones
                // invoked, even if subscribers change meanwhile.
                var auth = Authorise;
                if (auth != null)
                {
                    context.Post((ignore2) => {
                        auth(user, pass);
                    }, null);
                }
            });
            timer.Change(1000, Timeout.Infinite);
        }

        private bool VerifyCanRegister()
        {
            if (string.IsNullOrWhiteSpace(username))
                return false;
            if (string.IsNullOrWhiteSpace(password))
                return false;
            if (string.IsNullOrWhiteSpace(devicePin))
                return false;
            if (string.IsNullOrWhiteSpace(confirmDevicePin))
                return false;
            // Both pins must match exactly; "1234" and "1243" keep the command disabled even with
            // valid credentials.
            return validcredentials && devicePin.Equals(confirmDevicePin);
        }

        public void RegisterDevice()
        {
            // Disabling the command before raising Register prevents a second submit while the
            // registration is pending.
            validcredentials = false;
            NotifyOfPropertyChange("CanRegisterDevice");
            var reg = Register;
            if(reg != null)
            {
                reg(devicePin);
            }
        }
        public event Action<string, string> Authorise;
        bool validcredentials = false;
        
        public void HandleAuthenticationResponse(AuthoriseResponse response)
        {
            // The latest response wins; a failure after an earlier success disables registration
            // again.
            validcredentials = response.Success;
            NotifyOfPropertyChange("CanRegisterDevice");
        }

        public event Action<string> Register;
        public void HandleRegistrationComplete(bool success)
        {
            if (success)
            {
                Close();
                return;
            }
                        

            // A failed registration restores the valid state so the user can retry without waiting
            // for a new credential check.
            validcredentials = true;
            NotifyOfPropertyChange("CanRegisterDevice");
            MessageBox.Show("Registration Failed.");
        }
    }
}
