/*
 * Runs the program's real start sequence inside the test process. Create resets the shared
 * container, routes and upgrade operations, and then the startup steps run in order. One step near
 * the front sets up temp folders, test doubles, platform services and the server name before the
 * configuration, sign-in and sync steps use them. Each instance keeps its screen doubles and
 * device in public fields, so tests can drive sign-in and read what was shown, and a reset event
 * tells them when the first sync round is over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Tests
{
	/// <summary>
	/// The program's start with FarmManagerApp's core steps, against the server stand-in; the
	/// app's platform steps are stood for by one step registering the app's own keychain and
	/// settings, test doubles for the device and the screens, and the stored server setting.
	/// </summary>
	public class ProgramStart : FMApp
	{
		public readonly TestAccountsView Accounts = new TestAccountsView();
		public readonly TestSignInView SignIn = new TestSignInView();
		public readonly TestHomeView Home = new TestHomeView();
		public readonly TestAuthenticateView Authenticate = new TestAuthenticateView();
		public readonly TestSettingsView Settings = new TestSettingsView();
		public readonly TestDevice Device = new TestDevice();
		/// <summary>Set when the first sync round of this start (its PushStep's) has ended.</summary>
		public readonly ManualResetEventSlim SyncRoundEnded = new ManualResetEventSlim();
		/// <summary>
		/// A new folder for each start under the temp path; a restart copies it to carry the
		/// device's stored data across.
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), "fm-tests", Guid.NewGuid().ToString("N"));
		public readonly string ServerName;

		public ProgramStart(string serverName)
		{
			ServerName = serverName;
		}

		public static ProgramStart Create(string serverName)
		{
			(Container.Current as TinyContainer)?.Dispose();
			Routing.Routes.Clear();
			UpgradeStep.ClearOperations();
			return new ProgramStart(serverName);
		}

		public override string ApplicationVersion => "1.0";

		protected override IEnumerable<IProcedureStep> GetStartupSteps()
		{
			yield return new StartupStep();
			// Comes right after StartupStep, so its registrations and the stored server name are
			// in place before ConfigurationStep and the later steps run.
			yield return new PlatformStep(this);
			yield return new ConfigurationStep();
			yield return new AccountSelectorStep();
			yield return new SignInStep();
			yield return new LoadModulesStep();
			yield return new InitializeDatabaseStep();
			yield return new UpgradeStep();
			yield return new RegisterSyncStep();
			yield return new LoadPermissionsStep();
			yield return new ReUploadDataStep();
			yield return new PushStep();
			yield return new HomeScreenStep();
		}

		class PlatformStep : ProcedureStepBase
		{
			readonly ProgramStart app;

			public PlatformStep(ProgramStart app)
			{
				this.app = app;
			}

			public override void Initialize()
			{
				var container = Container.Current;
				// Both the root and user-local folders point at this start's folder, so everything
				// the program stores lands where a restart can copy it.
				Directory.CreateDirectory(app.Root);
				ApplicationFolders.Set(AppFolder.Root, app.Root);
				ApplicationFolders.Set(AppFolder.UserLocal, app.Root);
				Security.Cryptography.SHA256.SetType(typeof(Infrastructure.Security.Cryptography.SHA256));
				Security.Cryptography.Rijndael.SetType(typeof(Infrastructure.Security.Cryptography.Rijndael));
				Security.Cryptography.MD5.SetType(typeof(Infrastructure.Security.Cryptography.MD5));
				container.RegisterInstance<IDispatcherFacade>(new InlineDispatcher());
				container.RegisterInstance<IDeviceInfo>(app.Device);
				container.Register<IKeychain, ApplicationDataKeychain>(Lifestyle.Singleton);
				container.Register<ILocalSettings, DeviceSettings>(Lifestyle.Singleton);
				container.Register<IAccountService, AccountService>(Lifestyle.Singleton);
				container.RegisterInstance<IAccountsView>(app.Accounts);
				container.RegisterInstance<ISignInView>(app.SignIn);
				container.RegisterInstance<IHomeView>(app.Home);
				container.RegisterInstance<IAuthenticateView>(app.Authenticate);
				container.RegisterInstance<ISettingsView>(app.Settings);
				var events = container.Resolve<IEventAggregator>();
				// Both the end and the error events set the flag, so a waiter is released even
				// when the round fails.
				events.Subscribe<SyncEnd>(e => app.SyncRoundEnded.Set());
				events.Subscribe<SyncError>(e => app.SyncRoundEnded.Set());
				// Stores the server name in local settings before ConfigurationStep runs.
				container.Resolve<ILocalSettings>().SaveString(ConfigurationService.NameKey, app.ServerName);
			}

			public override void Perform(IProcedure procedure, StepDirection stepDirection)
			{
				// All the work is done in Initialize; performing the step only moves the procedure
				// on.
				procedure.Next();
			}
		}
	}
}
