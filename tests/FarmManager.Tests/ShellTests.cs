/*
 * Tests the shell's start, account registration, PIN sign-in and device permissions against a test
 * server. Each test creates a server user for a new farm and a ProgramStart pointed at that
 * server, then drives the accounts, sign-in and home screen doubles in the order the start shows
 * them. Restarts on the same device run a sync, then copy the earlier start's folder and device
 * identity into a new ProgramStart, so later starts can sign in from stored accounts, offline too
 * once the server is disposed.
 */
using System;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.UI;
using Xunit;

namespace ValreTra.FarmManager.Tests
{
	public class ShellTests : IDisposable
	{
		readonly Guid farm = Guid.NewGuid();
		readonly TestServer server;
		readonly ProgramStart app;

		public ShellTests()
		{
			server = new TestServer("grower", "secret", farm);
			app = ProgramStart.Create(server.Name);
		}

		public void Dispose()
		{
			// Releases the server and, if one is registered, the database of the last start.
			server.Dispose();
			(Container.Current.TryResolve<IDatabase>())?.Dispose();
		}

		/// <summary>
		/// Starts the program, adds the server's account for this device and signs in with its PIN.
		/// </summary>
		public static void StartAndSignIn(ProgramStart app, string user = "grower", string password = "secret", string farmName = "Hill Farm", string pin = "1234")
		{
			// Each WaitShown pairs with one show of that screen in start order: accounts, accounts
			// again after authorising, sign-in, then home.
			app.Start();
			app.Accounts.WaitShown();
			app.Accounts.Authorise(user, password);
			app.Accounts.WaitShown();
			app.Accounts.Register(farmName, pin);
			app.SignIn.WaitShown();
			app.SignIn.SignIn(pin);
			app.Home.WaitShown();
		}

		void StartAndSignIn() => StartAndSignIn(app);

		[Fact]
		public void The_program_starts_adds_an_account_signs_in_and_shows_the_home_screen()
		{
			StartAndSignIn();

			Assert.Equal(farm, app.Accounts.Authorised.FarmGuid);
			Assert.Equal(farm, app.SignIn.FarmGuid);
			Assert.Equal("Hill Farm", ServiceLocator.Current.GetInstance<IAccountService>().GetSelectedAccount().Name);
			// The home actions must come in exactly this module order.
			Assert.Equal(new[] { "PICKING", "HOUSES", "STOCK", "PACKAGING", "ATTENDANCE", "PLANNING", "CONFIGURATION" },
				app.Home.Actions.Select(a => a.Name).ToArray());
			Assert.Contains(app.Home.Actions.Single(a => a.Name == "CONFIGURATION").Actions, a => a.Name == "CONFIGURATION_WORKTYPES");
		}

		[Fact]
		public void After_signing_in_a_wrong_password_is_not_authenticated()
		{
			StartAndSignIn();

			// Asks the server directly with this device and farm; only the password differs from
			// the registered one.
			var response = ServiceLocator.Current.GetInstance<IOnlineAuthenticationService>().Authenticate(app.Device.UniqueIdentity, farm, "grower", "wrong");

			Assert.NotEqual(AuthenticationStatus.Authorised, response.Status);
		}

		[Fact]
		public void A_known_account_is_chosen_and_signed_in_offline_when_the_server_is_gone()
		{
			StartAndSignIn();
			// The restart runs while the server is still up, since it syncs first; only then is
			// the server disposed.
			var second = RestartOnThisDevice();
			server.Dispose();

			second.Start();
			second.Accounts.WaitShown();
			// The one stored account is chosen and signed in with the PIN saved at registration,
			// without the server.
			second.Accounts.Select(second.Accounts.Accounts.Single());
			second.SignIn.WaitShown();
			second.SignIn.SignIn("1234");

			second.Home.WaitShown();
		}

		[Fact]
		public void Two_accounts_on_one_device_each_sign_in_to_their_own_farm_online_and_offline()
		{
			var brook = Guid.NewGuid();
			server.AddUser("joe", "pass", brook);
			StartAndSignIn();
			var second = RestartOnThisDevice(app);
			// The second start registers another user with its own farm, name and PIN on the same
			// device.
			StartAndSignIn(second, "joe", "pass", "Brook", "7315");
			Assert.Equal(brook, second.SignIn.FarmGuid);

			// The third start picks Hill Farm while the server is up; the fourth picks Brook after
			// the server is gone.
			var online = ChooseAndSignIn(RestartOnThisDevice(second), "Hill Farm", "1234");
			Assert.Equal(farm, online.SignIn.FarmGuid);
			var offline = RestartOnThisDevice(online);
			server.Dispose();
			Assert.Equal(brook, ChooseAndSignIn(offline, "Brook", "7315").SignIn.FarmGuid);
		}

		static ProgramStart ChooseAndSignIn(ProgramStart start, string account, string pin)
		{
			start.Start();
			start.Accounts.WaitShown();
			start.Accounts.Select(start.Accounts.Accounts.Single(a => a.Name == account));
			start.SignIn.WaitShown();
			start.SignIn.SignIn(pin);
			start.Home.WaitShown();
			return start;
		}

		[Fact]
		public void A_wrong_PIN_is_refused_and_clearing_the_registration_goes_back_to_the_accounts()
		{
			app.Start();
			app.Accounts.WaitShown();
			app.Accounts.Authorise("grower", "secret");
			app.Accounts.WaitShown();
			app.Accounts.Register("Hill Farm", "1234");
			app.SignIn.WaitShown();

			// A wrong PIN shows the sign-in screen again with Succeeded false.
			app.SignIn.SignIn("9999");
			app.SignIn.WaitShown();
			Assert.False(app.SignIn.Succeeded);

			// Publishing RegistrationCleared takes the program back to the accounts screen.
			ServiceLocator.Current.GetInstance<IEventAggregator>().Publish(new RegistrationCleared());
			app.Accounts.WaitShown();
		}

		[Fact]
		public void Device_permissions_hide_a_denied_action_and_ask_for_a_password_first()
		{
			StartAndSignIn();
			var db = ServiceLocator.Current.GetInstance<IDatabase>();
			// The houses overview is denied and home needs the password "hash"; the notify and
			// publish calls below make the running program take up the new rows.
			db.Insert(new DevicePermissionData { Guid = Guid.NewGuid(), DeviceGuid = app.Device.UniqueIdentity, DevicePermission = "Houses/Overview/Start", Allowed = PermissionAllowed.No });
			db.Insert(new DevicePermissionData { Guid = Guid.NewGuid(), DeviceGuid = app.Device.UniqueIdentity, DevicePermission = "Shell/Home/Start", Allowed = PermissionAllowed.Password, Password = "hash" });
			var notifier = ServiceLocator.Current.GetInstance<IChangeNotifier>();
			notifier.Notify("DevicePermission");
			notifier.Publish();

			var shows = app.Home.Shows;
			// With a wrong answer, navigation to home is refused and the show count stays the
			// same; the authenticate double must still have been given the stored password.
			app.Authenticate.Answer = "wrong";
			Navigator.Go("Shell/Home/Start");
			Assert.Equal(shows, app.Home.Shows);
			Assert.Equal("hash", app.Authenticate.Password);
			app.Authenticate.Answer = "hash";
			Navigator.Go("Shell/Home/Start");
			Assert.Equal(shows + 1, app.Home.Shows);

			var second = RestartOnThisDevice();
			// Set before Start because the copied permissions make home ask for the password
			// during this start's sign-in.
			second.Authenticate.Answer = "hash";
			second.Start();
			second.Accounts.WaitShown();
			second.Accounts.Select(second.Accounts.Accounts.Single());
			second.SignIn.WaitShown();
			second.SignIn.SignIn("1234");
			second.Home.WaitShown();
			var houses = second.Home.Actions.Single(a => a.Name == "HOUSES").Actions.Select(a => a.Name);
			// Only HOUSE_CYCLES remains under HOUSES, since the overview route is denied.
			Assert.Equal(new[] { "HOUSE_CYCLES" }, houses);
		}

		[Fact]
		public void The_settings_screen_stores_the_server_and_points_the_client_at_it()
		{
			StartAndSignIn();

			Navigator.Go("Shell/Settings/Show");
			app.Settings.WaitShown();
			app.Settings.Save(new Shell.Entites.Settings { ServerName = "farm.example:8443", IsSecured = true });

			// Polls for up to 10 seconds for the server URL to change instead of asserting at
			// once; the stored setting keeps the text as typed, with no scheme or path.
			var saved = SpinWait.SpinUntil(() => ServiceLocator.Current.GetInstance<IMobileServer>().ServerName.Url == "https://farm.example:8443/services/", TimeSpan.FromSeconds(10));
			Assert.True(saved);
			Assert.Equal("farm.example:8443", ServiceLocator.Current.GetInstance<ILocalSettings>().AsString("Server_Name"));
		}

		/// <summary>
		/// A new start of the program on this device with its folders, once the first start's
		/// sync round is over.
		/// </summary>
		ProgramStart RestartOnThisDevice(ProgramStart from = null)
		{
			from = from ?? app;
			TestApp.Run<SyncRequest, SyncResponse>(new SyncRequest());
			var second = ProgramStart.Create(server.Name);
			// Keeping the device identity lets the copied accounts and permissions belong to this
			// same device.
			second.Device.UniqueIdentity = from.Device.UniqueIdentity;
			CopyFolder(from.Root, second.Root);
			return second;
		}

		static void CopyFolder(string from, string to)
		{
			foreach (var file in System.IO.Directory.GetFiles(from, "*", System.IO.SearchOption.AllDirectories))
			{
				// The relative path keeps the subfolder layout, and the new Root is a fresh GUID
				// path, so File.Copy without overwrite never meets an existing file.
				var target = System.IO.Path.Combine(to, System.IO.Path.GetRelativePath(from, file));
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
				System.IO.File.Copy(file, target);
			}
		}
	}
}
