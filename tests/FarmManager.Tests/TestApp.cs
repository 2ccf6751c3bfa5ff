/*
 * Sets up the application for tests. Init disposes any earlier container, clears the routes,
 * builds a fresh TestApp and runs StartupStep. It then swaps in an inline dispatcher and the
 * cryptography types, and makes a unique temporary folder. StartWithDatabase adds a data folder,
 * test services and module initialisation before building the database, and StartWithAllModules
 * also registers sync. Run and Until block the test thread for at most 20 seconds, and Open
 * registers a test view before navigating. Tests run one at a time because the container and
 * routes are static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValreTra.FarmManager.Tests
{
	/// <summary>
	/// The program's start as the tests need it: the app's container and routes, StartupStep's
	/// registrations, and a database built by InitializeDatabaseStep from the modules' schemas.
	/// </summary>
	public class TestApp : FMApp
	{
		public override string ApplicationVersion => "1.0";

		/// <summary>
		/// Returns no steps, because Init runs the steps the tests need by hand and in its own
		/// order.
		/// </summary>
		protected override IEnumerable<IProcedureStep> GetStartupSteps() => new IProcedureStep[0];

		public static string Folder { get; private set; }

		public static void Init()
		{
			(Container.Current as TinyContainer)?.Dispose();
			// Routes is static, so without clearing it the routes added for an earlier test's app
			// would remain.
			Routing.Routes.Clear();
			new TestApp();
			new StartupStep().Initialize();
			// Work meant for the UI thread runs at once on the calling thread, so view updates
			// finish before BeginInvoke returns.
			Container.Current.RegisterInstance<IDispatcherFacade>(new InlineDispatcher());
			// Each cryptography abstraction is given its infrastructure implementation type.
			Security.Cryptography.SHA256.SetType(typeof(Infrastructure.Security.Cryptography.SHA256));
			Security.Cryptography.Rijndael.SetType(typeof(Infrastructure.Security.Cryptography.Rijndael));
			Security.Cryptography.MD5.SetType(typeof(Infrastructure.Security.Cryptography.MD5));
			// The "N" format gives 32 hex digits with no hyphens, and each Init gets a new folder,
			// so tests never share files.
			Folder = Path.Combine(Path.GetTempPath(), "fm-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
		}

		/// <summary>
		/// Initialises the modules as LoadModulesStep does, then builds the database.
		/// </summary>
		public static IDatabase StartWithDatabase(params IModule[] modules)
		{
			Init();
			// The data folder and the three services below are set before any module initialises
			// and before the database step runs.
			ApplicationFolders.Set(AppFolder.Data, Folder);
			Container.Current.RegisterInstance<IDeviceInfo>(new TestDevice());
			Container.Current.RegisterInstance<IUserService>(new TestUserService());
			Container.Current.RegisterInstance<IPermissionsService>(new TestPermissions());
			foreach (var module in modules)
				module.Initialize();
			// Runs after every module has initialised, so the database is built from all of the
			// modules' schemas.
			new InitializeDatabaseStep().Initialize();
			return Container.Current.Resolve<IDatabase>();
		}

		/// <summary>
		/// Every module as ModuleLoader lists them, and the sync components as RegisterSyncStep
		/// registers them: saved changes are queued for a server that is never reached.
		/// </summary>
		public static IDatabase StartWithAllModules()
		{
			var db = StartWithDatabase(new ModuleLoader().Load().ToArray());
			// The server name is set before RegisterSyncStep runs.
			ServiceLocator.Current.GetInstance<IMobileServer>().SetServerName(new MobileServerName("127.0.0.1:9"));
			new RegisterSyncStep().Initialize();
			return db;
		}

		/// <summary>
		/// Sends a request through the dispatcher and waits for its response.
		/// </summary>
		public static TResponse Run<TRequest, TResponse>(TRequest request) where TRequest : Request where TResponse : Response
		{
			// The callback may run inline before Execute returns or later on another thread, and
			// Wait returns in both cases once the event is set.
			var done = new ManualResetEventSlim();
			TResponse response = null;
			Exception error = null;
			ServiceLocator.Current.GetInstance<IRequestDispatcher>().Execute<TRequest, TResponse>(request, (req, res, ex) =>
			{
				response = res;
				error = ex;
				done.Set();
			});
			Assert.True(done.Wait(TimeSpan.FromSeconds(20)), typeof(TRequest).Name + " got no answer");
			// The failure is rethrown with the request type's name and the original exception as
			// its inner exception.
			if (error != null)
				throw new Exception(typeof(TRequest).Name + " failed", error);
			return response;
		}

		public static void Until(Func<bool> condition)
		{
			// Polls every 10 ms and fails the assertion once 20 seconds have passed without the
			// condition holding.
			var end = DateTime.Now.AddSeconds(20);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "the view was not given what the test waits for");
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Puts the test view in place of the view its interface names, then follows the route.
		/// </summary>
		public static T Open<T>(T view, string route) where T : class, IView
		{
			// Takes the first interface of T that derives from IView but is not IView itself. For
			// example, a TestAccountsView gives IAccountsView. If there is no such interface,
			// First throws.
			var viewInterface = typeof(T).GetInterfaces().First(i => i != typeof(IView) && typeof(IView).IsAssignableFrom(i));
			// RegisterInstance is generic and the interface is only known at run time, so the call
			// is built through reflection.
			typeof(IContainer).GetMethod("RegisterInstance").MakeGenericMethod(viewInterface).Invoke(Container.Current, new object[] { view });
			Navigator.Go(route);
			return view;
		}
	}

	public class InlineDispatcher : IDispatcherFacade
	{
		/// <summary>
		/// DynamicInvoke runs the delegate synchronously, and anything the delegate throws arrives
		/// wrapped in a TargetInvocationException.
		/// </summary>
		public void BeginInvoke(Delegate method, object arg) => method.DynamicInvoke(arg);

		public void BeginInvoke(Delegate method) => method.DynamicInvoke();
	}

	public class TestDevice : IDeviceInfo
	{
		public string Name => "Test device";
		public string ID => "TEST-DEVICE";
		public string Os => "Linux";
		public string Processor => "x64";
		/// <summary>
		/// Each TestDevice gets its own random identity.
		/// </summary>
		public Guid UniqueIdentity { get; set; } = Guid.NewGuid();
	}

	public class TestPermissions : IPermissionsService
	{
		/// <summary>
		/// Allows every route, and the two methods below never ask for a password.
		/// </summary>
		public bool IsAllowed(string route, bool defaultPermission = true) => true;

		public bool ShouldAuthenticate(string route, out string password)
		{
			password = null;
			return false;
		}

		public Shell.Data.PermissionAllowed GetPermission(string route, out string password)
		{
			password = null;
			return Shell.Data.PermissionAllowed.Yes;
		}
	}

	public class TestUserService : IUserService
	{
		public IUser User { get; } = new User(new System.Net.NetworkCredential("grower", "secret"), Guid.NewGuid());

		/// <summary>
		/// The tests never log in through this service, so Login always throws.
		/// </summary>
		public LoginResponse Login(Guid deviceGuid, Guid farmGuid, string username, string password) => throw new NotSupportedException();
	}
}
