/*
 * Exercises the configuration module's settings and work type screens and the home screen's
 * configuration menu against a test database, plus one email send through a local test server.
 * Test views keep what presenters show and expose methods that raise the events or delegates a
 * user would trigger. Each test navigates a route, waits for the shows, then acts and asserts. The
 * three views are registered once in the constructor and shared by that class's tests, so every
 * navigation lands on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Configuration.Views;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.UI;
using Xunit;

namespace ValreTra.FarmManager.Tests
{
	public class ConfigurationTests : IDisposable
	{
		readonly IDatabase db;
		readonly TestSettingView settings = new TestSettingView();
		readonly TestWorkTypesOverviewView overview = new TestWorkTypesOverviewView();
		readonly TestWorkTypeDetailView detail = new TestWorkTypeDetailView();

		/// <summary>
		/// The shell and configuration modules on their database, a server named (never reached),
		/// the sync registrations the saves track their changes with, and the farm loaded as the
		/// home screen step does.
		/// </summary>
		public ConfigurationTests()
		{
			db = TestApp.StartWithDatabase(new ShellModule(), new ConfigurationModule());
			ServiceLocator.Current.GetInstance<IConfigurationService>().UpdateConfiguration(new DeviceConfiguration("localhost", false));
			new RegisterSyncStep().Initialize();
			db.Insert(new FarmData { Guid = ServiceLocator.Current.GetInstance<IUserService>().User.FarmGuid, Name = "Hill Farm", Currency = "EUR" });
			new HomeScreenStep().Initialize();
			Container.Current.RegisterInstance<ISettingView>(settings);
			Container.Current.RegisterInstance<IWorkTypesOverviewView>(overview);
			Container.Current.RegisterInstance<IWorkTypeDetailView>(detail);
		}

		public void Dispose() => db.Dispose();

		/// <summary>
		/// Both waits are needed before reading Setting; the object returned is the one the
		/// presenter showed.
		/// </summary>
		Setting OpenSettings()
		{
			Navigator.Go("Configuration/Setting/Start");
			settings.WaitShown();
			settings.WaitShown();
			return settings.Setting;
		}

		/// <summary>
		/// Navigates to the detail route with the Guid appended and waits for both shows, so the
		/// view's fields reflect what is stored.
		/// </summary>
		void OpenWorkType(Guid guid)
		{
			detail.Close();
			Navigator.Go("Configuration/WorkTypeDetail/Start/" + guid);
			detail.WaitShown();
			detail.WaitShown();
		}

		/// <summary>
		/// Raises the save event, then polls up to ten seconds until the presenter has given this
		/// same object a Guid; a work type built with an empty Guid is how the tests tell that its
		/// save has finished.
		/// </summary>
		WorkTypeData SaveWorkType(WorkTypeData workType)
		{
			detail.Save(workType);
			Assert.True(SpinWait.SpinUntil(() => workType.Guid != Guid.Empty, TimeSpan.FromSeconds(10)));
			return workType;
		}

		/// <summary>
		/// Defaults are own server on, port 0, SSL off. Saving with the shared server flag set
		/// comes back with the own server flag off and the raw "Own" value stored as "N"; NotSame
		/// proves the loaded values come from storage.
		/// </summary>
		[Fact]
		public void Settings_start_on_the_own_server_and_a_saved_change_is_loaded_again()
		{
			var setting = OpenSettings();
			Assert.True(setting.EmailOwnServer);
			Assert.Equal(0, setting.EmailPort);
			Assert.False(setting.EmailSsl);

			setting.EmailServer = "smtp.farm.example";
			setting.EmailPort = 587;
			setting.EmailSsl = true;
			setting.EmailSharedServer = true;
			setting.EmailSenderAddress = "office@farm.example";
			settings.Save(setting);

			var loaded = OpenSettings();
			Assert.NotSame(setting, loaded);
			Assert.Equal(("smtp.farm.example", 587, true, false, "office@farm.example"), (loaded.EmailServer, loaded.EmailPort, loaded.EmailSsl, loaded.EmailOwnServer, loaded.EmailSenderAddress));
			Assert.Equal("N", TestApp.Run<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("Own")).Value);
		}

		/// <summary>
		/// Rows go straight into the settings table: lowercase "y" counts as on but "yes" does not,
		/// so only the single letter Y, in either case, sets a flag.
		/// </summary>
		[Theory]
		[InlineData("EmailSsl", "y", true)]
		[InlineData("EmailSsl", "yes", false)]
		[InlineData("EmailSharedServer", "Y", true)]
		[InlineData("EmailSharedServer", "N", false)]
		public void Only_Y_in_any_case_switches_a_stored_flag_on(string key, string stored, bool on)
		{
			db.Insert(new SettingData { Guid = Guid.NewGuid(), Name = key, Value = stored });

			var setting = OpenSettings();

			Assert.Equal(on, key == "EmailSsl" ? setting.EmailSsl : setting.EmailSharedServer);
		}

		[Fact]
		public void A_work_type_with_a_bonus_and_a_break_is_created_reloaded_and_its_break_deleted()
		{
			Navigator.Go("Configuration/WorkTypeDetail/Create/");
			detail.WaitShown();
			detail.WaitShown();
			var workType = detail.WorkType;
			Assert.Empty(detail.Bonuses);
			workType.Name = "Packing";
			workType.Type = WorkTypeType.Hour;
			workType.HourRate = 12.5m;
			SaveWorkType(workType);
			// The bonus and break use the Guid that SaveWorkType waited for, which ties them to
			// the saved work type.
			detail.Save(new WeekDayBonus { WorkTypeGuid = workType.Guid, Description = "Sunday", DayOfWeek = DayOfWeek.Sunday, Type = BonusPayType.Multiplier, Value = 1.5m });
			detail.Save(new WorkTypeBreakData { WorkTypeGuid = workType.Guid, TimeFromStart = 90, IsFixedDuration = true, FixedDuration = 15 });

			OpenWorkType(workType.Guid);
			Assert.Equal(("Packing", 12.5m), (detail.WorkType.Name, detail.WorkType.HourRate));
			var bonus = Assert.IsType<WeekDayBonus>(Assert.Single(detail.Bonuses));
			Assert.Equal((DayOfWeek.Sunday, BonusPayType.Multiplier, 1.5m), (bonus.DayOfWeek, bonus.Type, bonus.Value));
			// The break 90 minutes from start is shown as "01:30".
			Assert.Equal("01:30", Assert.Single(detail.Breaks).TimeFromStartAsDate);

			// Deleting the break must leave the bonus in place.
			detail.Delete(detail.Breaks.Single());
			OpenWorkType(workType.Guid);
			Assert.Empty(detail.Breaks);
			Assert.Single(detail.Bonuses);
		}

		[Fact]
		public void Bonuses_added_on_the_screen_are_changed_and_deleted_there_and_keep_their_kind()
		{
			var workType = new WorkTypeData { Guid = Guid.NewGuid(), Name = "Picking", Type = WorkTypeType.Picking };
			db.Insert(workType);
			OpenWorkType(workType.Guid);
			// Two bonuses of different kinds; after reopening, the survivor must come back as a
			// PickRateBonus with its changed rate.
			var fast = new PickRateBonus { WorkTypeGuid = workType.Guid, Description = "Fast", IsWeightPerHour = true, WeightPerHour = 40, Type = BonusPayType.HourlyValue, Value = 2 };
			var holiday = new DateBonus { WorkTypeGuid = workType.Guid, Description = "Holiday", Date = new DateTime(2024, 12, 25), Type = BonusPayType.FixedValue, Value = 20 };
			detail.Save(fast);
			detail.Save(holiday);

			// Changing the saved object and saving again updates it rather than adding a second
			// bonus, as the single-bonus assert checks.
			fast.WeightPerHour = 45;
			detail.Save(fast);
			detail.Delete(holiday);
			OpenWorkType(workType.Guid);

			var kept = Assert.IsType<PickRateBonus>(Assert.Single(detail.Bonuses));
			Assert.Equal((true, 45m, BonusPayType.HourlyValue, 2m), (kept.IsWeightPerHour, kept.WeightPerHour, kept.Type, kept.Value));
		}

		[Fact]
		public void A_picking_work_type_keeps_its_non_picking_link_and_offers_only_hourly_work_types()
		{
			var weeding = new WorkTypeData { Guid = Guid.NewGuid(), Name = "Weeding", Type = WorkTypeType.Hour };
			db.Insert(weeding);
			var salaried = new WorkTypeData { Guid = Guid.NewGuid(), Name = "Office", Type = WorkTypeType.Salary };
			db.Insert(salaried);
			Navigator.Go("Configuration/WorkTypeDetail/Create/");
			detail.WaitShown();
			detail.WaitShown();

			// Of the Hour and Salary types, the create screen offers only the hourly one, so
			// Single picks Weeding; the link is checked both as the stored Guid and on the
			// reopened screen.
			var picking = SaveWorkType(new WorkTypeData { Name = "Picking", Type = WorkTypeType.Picking, NonPickingWorktype = detail.WorkTypes.Single() });
			OpenWorkType(picking.Guid);

			Assert.Equal(weeding.Guid, db.Get<WorkTypeData>(picking.Guid).NonPickingWorktypeGuid);
			Assert.Equal("Weeding", detail.WorkType.NonPickingWorktype.Name);
			Assert.Equal(new[] { "Weeding" }, detail.WorkTypes.Select(w => w.Name));
		}

		[Fact]
		public void The_overview_lists_the_work_types_and_opens_the_one_chosen()
		{
			db.Insert(new WorkTypeData { Guid = Guid.NewGuid(), Name = "Weeding", Type = WorkTypeType.Hour });
			db.Insert(new WorkTypeData { Guid = Guid.NewGuid(), Name = "Packing", Type = WorkTypeType.Hour });

			Navigator.Go("Configuration/WorkTypesOverview/Start");
			overview.WaitShown();
			overview.WaitShown();
			// The overview lists work types by name, so index 1 is Weeding.
			Assert.Equal(new[] { "Packing", "Weeding" }, overview.WorkTypes.Select(w => w.Name));

			overview.Open(overview.WorkTypes[1]);
			detail.WaitShown();
			detail.WaitShown();
			Assert.Equal("Weeding", detail.WorkType.Name);
		}

		[Fact]
		public void An_empty_overview_opens_the_create_screen_and_shows_the_work_type_once_saved()
		{
			// With no work types stored, opening the overview also brings up the create screen,
			// hence waits on both views; the new work type has an empty Guid until saved.
			Navigator.Go("Configuration/WorkTypesOverview/Start");
			overview.WaitShown();
			overview.WaitShown();
			detail.WaitShown();
			detail.WaitShown();
			Assert.Equal(Guid.Empty, detail.WorkType.Guid);

			var workType = detail.WorkType;
			workType.Name = "Packing";
			SaveWorkType(workType);

			// After the save the overview shows again, now holding the new work type.
			overview.WaitShown();
			Assert.Equal("Packing", Assert.Single(overview.WorkTypes).Name);
		}

		[Fact]
		public void The_home_screen_offers_the_configuration_screens_and_opens_the_settings()
		{
			var home = new TestHomeView();
			Container.Current.RegisterInstance<IHomeView>(home);

			Navigator.Go("Shell/Home/Start");
			home.WaitShown();

			// The configuration group lists six child actions in this order; index 1 is the
			// settings entry, whose Execute opens the settings view.
			var configuration = home.Actions.Single(a => a.Name == "CONFIGURATION").Actions;
			Assert.Equal(new[] { "CONFIGURATION_WORKTYPES", "SETTINGS", "PICKING_PICKERS", "PICKING_PRODUCTS", "HOUSES", "CROP_PLAN_SETUP" }, configuration.Select(a => a.Name));
			Assert.Equal("SETTINGS_DESCRIPTION", configuration[1].Description);
			configuration[1].Execute();
			settings.WaitShown();
		}

		[Fact]
		public void A_screen_the_device_may_not_open_is_not_offered()
		{
			// The replacement permissions service denies only the settings route, so that action
			// drops out and five of the six remain.
			Container.Current.RegisterInstance<IPermissionsService>(new DenyingPermissions("Configuration/Setting/Start"));

			var actions = new ConfigurationModule().GetChildActions();

			Assert.DoesNotContain(actions, a => a.Name == "SETTINGS");
			Assert.Equal(5, actions.Count);
		}
	}

	/// <summary>
	/// Starts a full app and signs in against a test server instead of using a shared fixture.
	/// </summary>
	public class ConfigurationEmailTests
	{
		[Fact]
		public void An_email_test_through_the_farms_server_reaches_it()
		{
			using (var server = new TestServer("grower", "secret", Guid.NewGuid()))
			{
				ShellTests.StartAndSignIn(ProgramStart.Create(server.Name));

				var sent = ServiceLocator.Current.GetInstance<IEmailService>().SendEmail(new EmailRequest { To = "office@farm.example", Subject = "Test", Body = "Test email settings." });

				// Disposing the database before the asserts means a failing assert cannot leave it
				// open.
				Container.Current.Resolve<IDatabase>().Dispose();
				Assert.True(sent.Success, sent.FailedResponseMessage);
				// The server writes each received message as message.json under its mail folder;
				// exactly one is expected, and it must contain the recipient address.
				var message = File.ReadAllText(Directory.GetFiles(Path.Combine(server.DataFolder, "mail"), "message.json", SearchOption.AllDirectories).Single());
				Assert.Contains("office@farm.example", message);
			}
		}
	}

	/// <summary>
	/// Test double for settings: Show keeps the Setting and signals; Save is the delegate the
	/// presenter sets.
	/// </summary>
	public class TestSettingView : TestView, ISettingView
	{
		public Setting Setting;

		public void Show(Setting settings)
		{
			Setting = settings;
			Show();
		}

		public Action<Setting> Save { get; set; }
	}

	public class TestWorkTypesOverviewView : TestView, IWorkTypesOverviewView
	{
		public List<WorkTypeData> WorkTypes;

		public void Show(List<WorkTypeData> workTypes)
		{
			WorkTypes = workTypes;
			Show();
		}

		/// <summary>
		/// Lets a test raise Displayed as the screen would on appearing.
		/// </summary>
		public void Display() => Displayed();

		public event Action<WorkTypeData> LoadWorkTypeDetails;
		public event Action AddWorkType;
		public event Action Displayed;

		public void Open(WorkTypeData workType) => LoadWorkTypeDetails(workType);
	}

	/// <summary>
	/// Test double for the work type detail screen: one Show delivers the work type, its bonuses,
	/// its breaks and the work types it may link to; the Save and Delete overloads raise the
	/// matching event, chosen by argument type.
	/// </summary>
	public class TestWorkTypeDetailView : TestView, IWorkTypeDetailView
	{
		public WorkTypeData WorkType;
		public List<IWorkTypeBonus> Bonuses;
		public List<WorkTypeBreakData> Breaks;
		public List<WorkTypeData> WorkTypes;

		public void Show(WorkTypeData workType, List<IWorkTypeBonus> bonus, List<WorkTypeBreakData> breaks, List<WorkTypeData> workTypes)
		{
			(WorkType, Bonuses, Breaks, WorkTypes) = (workType, bonus, breaks, workTypes);
			Show();
		}

		public event Action<IWorkTypeBonus> SaveBonus;
		public event Action<WorkTypeBreakData> SaveBreak;
		public event Action<WorkTypeData> SaveWorkType;
		public event Action<IWorkTypeBonus> DeleteBonus;
		public event Action<WorkTypeBreakData> DeleteBreak;

		public void Save(WorkTypeData workType) => SaveWorkType(workType);
		public void Save(IWorkTypeBonus bonus) => SaveBonus(bonus);
		public void Save(WorkTypeBreakData workTypeBreak) => SaveBreak(workTypeBreak);
		public void Delete(IWorkTypeBonus bonus) => DeleteBonus(bonus);
		public void Delete(WorkTypeBreakData workTypeBreak) => DeleteBreak(workTypeBreak);
	}

	/// <summary>
	/// Allows every route except the one given, whatever the default permission flag says.
	/// </summary>
	public class DenyingPermissions : TestPermissions, IPermissionsService
	{
		readonly string denied;

		public DenyingPermissions(string denied)
		{
			this.denied = denied;
		}

		bool IPermissionsService.IsAllowed(string route, bool defaultPermission) => route != denied;
	}
}
