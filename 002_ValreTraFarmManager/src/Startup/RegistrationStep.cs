/*
 * Decides at startup whether the device must go through activation. Initialize registers the
 * registration, authentication, user and permission services, runs the mobile server setup, and
 * loads the stored registration response. Perform advances at once when that response has a
 * non-default status. Otherwise it subscribes to RegistrationCompleted on the UI thread and opens
 * the registration wizard, and the completion handler unsubscribes and calls Next.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Client;
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Startup
{
    public class RegistrationStep : ProcedureStepBase
    {
        RegistrationResponse registrationResponse;
        private IProcedure procedure;
        private IEventAggregator eventAggregator;
        
        public override void Initialize()
        {
            //ensure this container has a registration service
            if (Container.Current.TryResolve<IRegistrationService>() == null)
                Container.Current.Register<IRegistrationService, RegistrationService>(Lifestyle.Singleton);

            Container.Current.Register<IOnlineAuthenticationService, OnlineAuthenticationService>(Lifestyle.Singleton);

            //only register a filesystem authentication service if the mobile version of Farm manager hasn't registered one
            var fsAuthService = Container.Current.TryResolve<IOfflineAuthenticationService>();
            if (fsAuthService == null)
                Container.Current.Register<IOfflineAuthenticationService, OfflineAuthenticationService>(Lifestyle.Singleton);

            Container.Current.Register<IAuthenticationService, AuthenticationService>(Lifestyle.Singleton);
            Container.Current.Register<IUserService, UserService>(Lifestyle.Singleton);
            Container.Current.Register<IPermissionsService, PermissionsService>(Lifestyle.Singleton);
            eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

            //load the mobile servers use of the configuration service
            var configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            configurationService.SetupMobileServer();

            var registrationService = ServiceLocator.Current.GetInstance<IRegistrationService>();
            // Kept for Perform, which reads its Status without a null check, so this must not be
            // null.
            registrationResponse = registrationService.LoadRegistrationResponse(false);
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            this.procedure = procedure;
            // A status equal to default(RegistrationStatus), the enum's zero value, counts as not
            // registered and sends the user to the wizard. Any other value skips the wizard.
            if (registrationResponse.Status != default(RegistrationStatus))
            {
                procedure.Next();
                return;
            }
            
            StartActivationWizard();
        }

        private void ActivationComplete(RegistrationCompleted e)
        {
            // Unsubscribing before Next stops a repeated RegistrationCompleted from advancing the
            // procedure again.
            eventAggregator.Unsubscribe<RegistrationCompleted>(ActivationComplete);
            procedure.Next();
        }

        private void StartActivationWizard()
        {
            eventAggregator.Subscribe<RegistrationCompleted>(ActivationComplete, ThreadOption.UIThread);
            Navigator.Go("Shell/Registration/Start");
        }
    }
}
