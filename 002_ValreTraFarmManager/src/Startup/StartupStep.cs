using System.Reflection;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Shell.Service;


namespace ValreTra.FarmManager.Startup {
	/// <summary>
	/// Prepares the container at startup. Initialize registers the core services, choosing for each
	/// whether one shared instance or a new one per resolve is used. It then scans the step's
	/// assembly and registers every concrete controller and request-handler class as transient.
	/// Perform only moves the procedure on, in either direction.
	/// </summary>
	public class StartupStep : ProcedureStepBase {
	
		public override void Initialize() {
			// One ready-built configuration is registered, naming three queues, each added with
			// the value 1.
			Container.Current.RegisterInstance(new QueuedAsyncRequestProcessorConfiguration()
				                                   .Add(1, "LOCAL")
				                                   .Add(1, "SYNC")
				                                   .Add(1, "REMOTE"));
			
			Container.Current.Register<IAsyncRequestProcessor, QueuedAsyncRequestProcessor>(Lifestyle.Singleton);
			Container.Current.Register<IRequestHandlerResolver, RequestHandlerResolver>(Lifestyle.Transient);
			Container.Current.Register<IRequestDispatcher, RequestDispatcher>(Lifestyle.Singleton);
			Container.Current.Register<IEventPayloadSerializerRegistry, EventPayloadSerializerRegistry>(Lifestyle.Singleton);
			Container.Current.Register<IEventAggregator, EventAggregator>(Lifestyle.Singleton);
			Container.Current.Register<ILocalStore, Shell.Service.LocalStore>(Lifestyle.Transient);
			Container.Current.Register<ICryptoManager, CryptoManager>(Lifestyle.Singleton);
			Container.Current.Register<IModuleLoader, ModuleLoader>(Lifestyle.Singleton);
			Container.Current.Register<IMobileServer, MobileServer>(Lifestyle.Singleton);
			// Transient: the service fixes its base address from the server name when it is built.
			Container.Current.Register<IEmailService, EmailService>(Lifestyle.Transient);
			Container.Current.Register<IConfigurationService, ConfigurationService>(Lifestyle.Singleton);
			
			Container.Current.Register<ICache,Cache>(Lifestyle.Singleton);

			var controllerType = typeof( UI.IController);
			var handlerType = typeof( IRequestHandler );
			// GetType() is the runtime type, so a subclass in another assembly would make that
			// assembly the one scanned.
			foreach( var type in GetType().Assembly.GetTypes() ) {

				// Interfaces, structs and abstract classes are skipped because the container
				// cannot build them.
				if( !type.IsClass || type.IsAbstract )
					continue;

				// IsAssignableFrom matches direct and inherited implementations alike.
				if( controllerType.IsAssignableFrom( type ) || handlerType.IsAssignableFrom( type ) ) {
					Container.Current.Register( type, Lifestyle.Transient );
				}	
			}
		}
	
		/// <summary>
		/// All the work is done in Initialize, so performing the step just advances.
		/// </summary>
		public override void Perform(IProcedure procedure, StepDirection stepDirection) {
			
			procedure.Next();
			
		}
		
	}
}
