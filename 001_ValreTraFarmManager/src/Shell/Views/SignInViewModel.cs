/*
 * Shows the sign-in panel for one farm, collects a password and hands it to the SignIn callback,
 * then waits for HandleSignInComplete. isBusy blocks a second attempt while one is pending, and
 * SignInText switches between the idle and in-progress localized texts.
 */
using ValreTra.FarmManager.UI;
using System;

namespace ValreTra.FarmManager.Shell.Views
{
    public class SignInViewModel : ViewModelBase, ISignInView
    {

        bool isBusy;

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                if (value == errorMessage)
                    return;
                errorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }
        string errorMessage;

        public string Password
        {
            get => password;
            set
            {
                password = value;
                // Only the command state is notified, not Password itself.
                NotifyOfPropertyChange("CanPerformSignIn");
            } 
        }
        string password;

        public string GrowerUrl { 
            get => growerUrl;
            set
            {
                if (value == growerUrl)
                    return;
                growerUrl = value;
                NotifyOfPropertyChange(() => GrowerUrl );
            }
        }
        string growerUrl;

        public void Show(Guid farmGuid)
        {
            shell.ShowInFullPanel(this);
            base.Show();

            SetSignInText();
            // The farm Guid is appended in its default hyphenated format.
            GrowerUrl = $"https://growers.example/farmmanager/services/logo/{farmGuid.ToString()}";
        }

        public Action<string> SignIn { get; set; }

        public void HandleSignInComplete(bool success)
        {
            if (success)
            {
                Close();
                return;
            }
            
            // On failure the form is unlocked, the idle text restored and a localized error shown
            // so the user can try again.
            isBusy = false;
            SetSignInText();            
            ErrorMessage = Locale.Current.GetText("SIGN_IN_FAILED");
            NotifyOfPropertyChange("CanPerformSignIn");
        }

        private void SetSignInText()
        { 
            SignInText = Locale.Current.GetText("SIGN_IN");
        }

        /// <summary>
        /// Example: a non-blank password while a sign-in is pending still gives false.
        /// </summary>
        public bool CanPerformSignIn => !isBusy && !string.IsNullOrWhiteSpace(password);

        public void PerformSignIn()
        {
            // With no SignIn handler the call does nothing and the form stays idle.
            var login = SignIn;
            if (login != null)
            {
                isBusy = true;                
                SignInText = Locale.Current.GetText("SIGN_IN_STARTED");
                // Clearing the error hides the previous failure message during the new attempt.
                ErrorMessage = string.Empty;                
                NotifyOfPropertyChange("CanPerformSignIn");
                login(password);
            }
        }

        string signInText;
        public string SignInText
        {
            get => signInText;
            set
            {
                if (value == signInText)
                    return;
                signInText = value;
                NotifyOfPropertyChange(() => SignInText);
            }
        }

    }
}
