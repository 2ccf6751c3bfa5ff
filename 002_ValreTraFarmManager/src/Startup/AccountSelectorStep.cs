/*
 * Prepares the account-selection stage of startup and holds the procedure until the user picks an
 * account. Initialize registers the registration and authentication services as singletons and
 * runs the configuration service's mobile server setup. Perform stores the procedure, subscribes
 * to AccountSelected on the UI thread and executes the accounts route. The handler then drops its
 * subscription, registers the user and permission services, and calls Next on the stored
 * procedure.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Client;

namespace ValreTra.FarmManager.Startup
{
    public class AccountSelectorStep : ProcedureStepBase
    {
        private IProcedure procedure;
        private IEventAggregator eventAggregator;
        
        public override void Initialize()
        {
            base.Initialize();

            Container.Current.Register<IRegistrationService, RegistrationService>(Lifestyle.Singleton);

            Container.Current.Register<IOnlineAuthenticationService, OnlineAuthenticationService>(Lifestyle.Singleton);

            //only register a filesystem authentication service if the mobile version of Farm manager hasn't registered one
            var fsAuthService = Container.Current.TryResolve<IOfflineAuthenticationService>();
            // TryResolve returns null when nothing is registered, so an offline authentication
            // service already in the container is kept rather than replaced.
            if (fsAuthService == null)
                Container.Current.Register<IOfflineAuthenticationService, OfflineAuthenticationService>(Lifestyle.Singleton);

            Container.Current.Register<IAuthenticationService, AuthenticationService>(Lifestyle.Singleton);
            eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            
            //load the mobile servers use of the configuration service
            var configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            configurationService.SetupMobileServer();

            eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            // Kept in a field because the AccountSelected handler, which runs later, needs it to
            // advance.
            this.procedure = procedure;
            //listen for the first account selected, once selected we move to the next step
            eventAggregator.Subscribe<AccountSelected>(AccountSelected, ThreadOption.UIThread);
            Routing.GetRouteInfo("Shell/Accounts/Start").Execute();
        }

        private void AccountSelected(AccountSelected e)
        {
            // Unsubscribing first means a later AccountSelected event cannot register the services
            // again or call Next a second time.
            eventAggregator.Unsubscribe<AccountSelected>(AccountSelected);
            Container.Current.Register<Common.Service.IUserService, Shell.Service.UserService>(Lifestyle.Singleton);
            Container.Current.Register<Common.Service.IPermissionsService, Shell.Service.PermissionsService>(Lifestyle.Singleton);
            procedure.Next();
        }
    }
}
