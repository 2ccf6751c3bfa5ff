/*
 * Drives the attendance screens end to end against a started app and database: the calendar,
 * record time, timesheets and time import. Each test registers a test view, navigates to its route
 * and waits for the presenter to show. It then calls the view's delegates or events as the user
 * would, and asserts on what the view is handed or on time read back through service requests. The
 * constructor seeds one picking work type with two breaks and two active pickers, only the first
 * of whom has that work type, so break deduction can be seen on one and not the other. Times and
 * totals asserted below are minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Attendance.Entities;
using ValreTra.FarmManager.Attendance.Service;
using ValreTra.FarmManager.Attendance.Views;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.UI;
using Xunit;
using static ValreTra.FarmManager.Tests.TestApp;

namespace ValreTra.FarmManager.Tests
{
	public class AttendanceTests : IDisposable
	{
		/// <summary>
		/// Fixed midnight base that the tests offset with AddDays and AddHours, so expected start,
		/// end and day values can be written exactly.
		/// </summary>
		static readonly DateTime Day = new DateTime(2024, 3, 4);
		readonly IDatabase db;
		readonly WorkTypeData picking;
		readonly PickerData ann;
		readonly PickerData bob;

		public AttendanceTests()
		{
			db = StartWithAllModules();
			// The signed-in user's farm; the work type and pickers are created on it so they
			// belong to the same farm as the user the app runs as.
			var farm = ServiceLocator.Current.GetInstance<IUserService>().User.FarmGuid;
			picking = new WorkTypeData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = "Picking", Type = WorkTypeType.Picking };
			db.Insert(picking);
			// A 30 minute break due two hours into the shift, and one at a set time that is never deducted.
			db.Insert(new WorkTypeBreakData { Guid = Guid.NewGuid(), WorkTypeGuid = picking.Guid, IsFixedDuration = true, FixedDuration = 30, TimeFromStart = 120 });
			db.Insert(new WorkTypeBreakData { Guid = Guid.NewGuid(), WorkTypeGuid = picking.Guid, IsFixedDuration = true, IsSetTime = true, FixedDuration = 15, TimeFromStart = 60 });
			// Ann carries the picking work type, so her clocked and deducted shifts pick up its
			// breaks; Bob has no work type.
			ann = new PickerData { Guid = Guid.NewGuid(), FarmGuid = farm, Sticker = "7", Forename = "Ann", Surname = "Hill", Active = true, WorkTypeGuid = picking.Guid };
			bob = new PickerData { Guid = Guid.NewGuid(), FarmGuid = farm, Sticker = "8", Forename = "Bob", Surname = "Dale", Active = true };
			db.Insert(ann);
			db.Insert(bob);
		}

		public void Dispose() => db.Dispose();

		/// <summary>
		/// Registers the test view before navigating so that when the route asks the container for
		/// TView it gets this instance and the test can watch it.
		/// </summary>
		static void Go<TView>(string route, TView view) where TView : class, IView
		{
			Container.Current.RegisterInstance<TView>(view);
			Navigator.Go(route);
		}

		static void Setting(string key, string value) => Run<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest(key, value));

		/// <summary>
		/// Stores a shift with the deduct flag false and no work type, so Breaks stays 0 and Total
		/// is the plain length, e.g. 7:00 to 12:00 gives 300.
		/// </summary>
		static void Save(PickerData picker, DateTime start, DateTime end) =>
			Run<SaveTimeRequest, SaveTimeResponse>(new SaveTimeRequest(new TimeData { Date = start.Date, StartTime = start, EndTime = end, Picker = picker }, false));

		/// <summary>
		/// Reads back stored time for one picker between two dates through the service, independent
		/// of any view.
		/// </summary>
		static List<TimeData> Stored(PickerData picker, DateTime from, DateTime to) => Run<GetTimeRequest, GetTimeResponse>(new GetTimeRequest(picker.Guid, from, to)).Time;

		/// <summary>
		/// Two waits match the two Show signals the calendar start is expected to give, from
		/// SetDate and ShowAttendance, which both call Show on the test view.
		/// </summary>
		TestAttendanceView OpenCalendar()
		{
			var view = new TestAttendanceView();
			Go<IAttendanceView>("Attendance/Attendance/Start", view);
			view.WaitShown();
			view.WaitShown();
			return view;
		}

		/// <summary>
		/// The pay period ends the day before Day, so with the limit on the earliest selectable
		/// date is Day; the only stored entry lies two days later and the calendar opens on that
		/// day.
		/// </summary>
		[Fact]
		public void The_calendar_opens_on_the_last_recorded_day_and_after_the_last_pay_period_when_so_limited()
		{
			Setting("LimitAttendanceToLastPayPeriod", "Y");
			db.Insert(new PayPeriodData { Guid = Guid.NewGuid(), StartDate = Day.AddDays(-7), EndDate = Day.AddDays(-1) });
			Save(bob, Day.AddDays(2).AddHours(8), Day.AddDays(2).AddHours(9));

			var view = OpenCalendar();

			Assert.Equal((Day, Day.AddDays(2)), (view.MinDate, view.Date));
		}

		[Fact]
		public void The_attendance_calendar_shows_the_range_and_stores_added_time_and_attendance()
		{
			var sick = new AttendanceType { Code = "SICK" };
			Run<SaveAttendanceTypeRequest, SaveAttendanceTypeResponse>(new SaveAttendanceTypeRequest(sick));
			var view = OpenCalendar();

			view.Load(Day, Day.AddDays(6));
			// Saved with deduction on, 7:00 to 15:00 is 480 minutes and the 30 minute break due at
			// 9:00 falls inside, so Total is 450 and Breaks 30.
			view.SaveTimeEntry(new TimeData { Date = Day, StartTime = Day.AddHours(7), EndTime = Day.AddHours(15), Picker = ann, WorkType = picking }, true);
			view.SaveAttendanceEntry(new Attendance.Data.Attendance { Date = Day.AddDays(1), Picker = bob, AttendanceType = sick });
			// Reloading the same range makes the asserts check what the presenter reads back after
			// the saves, not just what the view was handed.
			view.Load(Day, Day.AddDays(6));

			Assert.Equal("SICK", Assert.Single(view.AttendanceTypes).Description);
			Assert.Contains(view.WorkTypes, w => w.Guid == picking.Guid);
			var time = Assert.Single(view.Times);
			Assert.Equal((ann.Guid, picking.Guid, 30, 450), (time.Picker.Guid, time.WorkType.Guid, time.Breaks, time.Total));
			var attendance = Assert.Single(view.Attendance);
			Assert.Equal((bob.Guid, sick.Guid, Day.AddDays(1)), (attendance.Picker.Guid, attendance.AttendanceType.Guid, attendance.Date));
		}

		[Fact]
		public void An_edited_time_entry_is_stored_and_a_deleted_one_removed()
		{
			Save(ann, Day.AddHours(7), Day.AddHours(12));
			Save(bob, Day.AddHours(13), Day.AddHours(14));
			var view = OpenCalendar();
			view.Load(Day, Day);

			// Editing the loaded object keeps its Guid, so the save updates the stored row instead
			// of adding one. 7:00 to 11:00 is 240 minutes, the 9:00 break still falls inside,
			// leaving 210.
			var morning = view.Times.Single(t => t.PickerGuid == ann.Guid);
			morning.EndTime = Day.AddHours(11);
			morning.WorkType = picking;
			view.SaveTimeEntry(morning, true);
			view.DeleteTimeEntry(view.Times.Single(t => t.PickerGuid == bob.Guid));
			view.Load(Day, Day);

			var stored = Assert.Single(view.Times);
			Assert.Equal((morning.Guid, Day.AddHours(11), 30, 210), (stored.Guid, stored.EndTime, stored.Breaks, stored.Total));
		}

		[Fact]
		public void A_deleted_attendance_entry_is_gone_after_reloading()
		{
			var holiday = new AttendanceType { Code = "HOLIDAY" };
			Run<SaveAttendanceTypeRequest, SaveAttendanceTypeResponse>(new SaveAttendanceTypeRequest(holiday));
			Run<SaveAttendanceRequest, SaveAttendanceResponse>(new SaveAttendanceRequest(new Attendance.Data.Attendance { Date = Day, Picker = ann, AttendanceType = holiday }));
			Run<SaveAttendanceRequest, SaveAttendanceResponse>(new SaveAttendanceRequest(new Attendance.Data.Attendance { Date = Day, Picker = bob, AttendanceType = holiday }));
			var view = OpenCalendar();
			view.Load(Day, Day);

			view.DeleteAttendanceEntry(view.Attendance.Single(a => a.Picker.Guid == bob.Guid));
			view.Load(Day, Day);

			Assert.Equal(ann.Guid, Assert.Single(view.Attendance).Picker.Guid);
		}

		/// <summary>
		/// The shift starts at 7:00, so the break is due at 9:00. Ending at 15:00 with deduction
		/// gives 480 - 30 = 450; ending at 8:30 the break is not yet due, so 90 stays; without
		/// deduction the entered 20 is used, 480 - 20 = 460; with none entered the full 480 stays.
		/// </summary>
		[Theory]
		[InlineData(15, true, 0, 30, 450)]
		[InlineData(8.5, true, 0, 0, 90)]
		[InlineData(15, false, 20, 20, 460)]
		[InlineData(15, false, 0, 0, 480)]
		public void Breaks_due_within_the_shift_are_deducted_when_asked_or_the_entered_breaks_otherwise(double endHour, bool deduct, int entered, int breaks, int total)
		{
			var time = new TimeData { Date = Day, StartTime = Day.AddHours(7), EndTime = Day.AddHours(endHour), Breaks = entered, Picker = ann, WorkType = picking };

			Run<SaveTimeRequest, SaveTimeResponse>(new SaveTimeRequest(time, deduct));

			var stored = Assert.Single(Stored(ann, Day, Day));
			Assert.Equal((breaks, total), (stored.Breaks, stored.Total));
		}

		[Fact]
		public void Record_time_clocks_a_picker_on_and_off_and_shows_the_status()
		{
			var view = new TestRecordTimeView();
			Go<IRecordTimeView>("Attendance/RecordTime/Start", view);
			view.WaitShown();
			view.WaitShown();
			// Names are sorted before comparing because the order the pickers are shown in is not
			// under test.
			Assert.Equal(new[] { "Ann", "Bob" }, view.Pickers.Select(p => p.Forename).OrderBy(n => n));

			// The view clocks with a null work type, so the shift takes Ann's own picking type and
			// its 30 minute break: 7:00 to 15:00 gives 450. The status at 8:00 shows the shift
			// still open, EndTime null.
			view.Clock(true, ann, Day.AddHours(7));
			Assert.Null(view.Status(ann, Day.AddHours(8)).Single().EndTime);
			view.Clock(false, ann, Day.AddHours(15));
			var shift = view.Status(ann, Day.AddHours(16)).Single();

			Assert.Equal((Day.AddHours(7), Day.AddHours(15), 30, 450), (shift.StartTime, shift.EndTime, shift.Breaks, shift.Total));
		}

		/// <summary>
		/// Clocks through the service requests directly, bypassing any view, with no work type on
		/// the request.
		/// </summary>
		static void Clock(bool on, PickerData picker, DateTime time)
		{
			if (on)
				Run<ClockOnRequest, ClockOnResponse>(new ClockOnRequest { Picker = picker, Time = time });
			else
				Run<ClockOffRequest, ClockOffResponse>(new ClockOffRequest { Picker = picker, Time = time });
		}

		[Fact]
		public void A_shift_clocked_on_under_another_work_type_deducts_that_types_breaks()
		{
			// Packing has a 45 minute break 240 minutes in, 11:00 for a 7:00 start. Clocking on
			// with Type packing applies that break in place of Ann's own 30 minute one: 480 - 45 =
			// 435.
			var packing = new WorkTypeData { Guid = Guid.NewGuid(), FarmGuid = picking.FarmGuid, Name = "Packing", Type = WorkTypeType.Hour };
			db.Insert(packing);
			db.Insert(new WorkTypeBreakData { Guid = Guid.NewGuid(), WorkTypeGuid = packing.Guid, IsFixedDuration = true, FixedDuration = 45, TimeFromStart = 240 });

			Run<ClockOnRequest, ClockOnResponse>(new ClockOnRequest { Picker = ann, Time = Day.AddHours(7), Type = packing });
			Clock(false, ann, Day.AddHours(15));

			var shift = Assert.Single(Stored(ann, Day, Day));
			Assert.Equal((45, 435), (shift.Breaks, shift.Total));
		}

		[Fact]
		public void A_second_clock_on_is_not_refused_and_starts_another_shift_for_the_next_clock_off()
		{
			// Bob clocks on twice without clocking off; both become stored shifts, the 12:00
			// clock-off closes one and the 13:00 clock-off the other.
			Clock(true, bob, Day.AddHours(7));
			Clock(true, bob, Day.AddHours(8));
			Clock(false, bob, Day.AddHours(12));

			var shifts = Stored(bob, Day, Day);
			Assert.Equal(2, shifts.Count);
			Assert.Single(shifts, s => s.EndTime == null);
			Clock(false, bob, Day.AddHours(13));
			Assert.All(Stored(bob, Day, Day), s => Assert.NotNull(s.EndTime));
		}

		[Fact]
		public void A_clock_off_on_another_day_leaves_the_open_shift_open()
		{
			// The clock-off falls on the next day, so it does not close the 20:00 shift; reading
			// both days finds only that one entry, still open with a Total of 0.
			Clock(true, bob, Day.AddHours(20));
			Clock(false, bob, Day.AddDays(1).AddHours(4));

			var shift = Assert.Single(Stored(bob, Day, Day.AddDays(1)));
			Assert.Equal((Day.AddHours(20), (DateTime?)null, 0), (shift.StartTime, shift.EndTime, shift.Total));
		}

		[Fact]
		public void Timesheets_group_a_range_of_time_by_picker_and_day()
		{
			// With this setting on, the start screen reports breaks shown and the sign box off.
			Setting("Timesheet.ShowBreaks", "Y");
			Save(ann, Day.AddHours(7), Day.AddHours(12));
			Save(ann, Day.AddHours(13), Day.AddHours(16));
			Save(ann, Day.AddDays(1).AddHours(8), Day.AddDays(1).AddHours(10));
			Save(bob, Day.AddDays(9).AddHours(8), Day.AddDays(9).AddHours(10));
			var view = new TestTimesheetView();
			Go<ITimesheetView>("Attendance/Timesheet/Start", view);
			view.WaitShown();
			Assert.Equal((true, false), (view.ShowBreaks, view.ShowSignBox));

			view.Load(Day, Day.AddDays(6), null);
			view.WaitShown();

			// Bob's only entry lies nine days on, outside the loaded week, so only Ann has a
			// sheet. Her first day has 300 + 180 = 480 working minutes and 60 break minutes,
			// matching the 12:00 to 13:00 gap between her entries; her second day has one entry of
			// 120 and no break.
			var sheet = Assert.Single(view.Timesheets);
			Assert.Equal(ann.Guid, sheet.Picker.Guid);
			Assert.Equal(new[] { (Day, 480, 60), (Day.AddDays(1), 120, 0) }, sheet.Entries.Select(d => (d.Date, d.WorkingTime, d.BreakTime)));
		}

		[Fact]
		public void Timesheets_of_a_work_type_keep_its_pickers_and_leave_out_open_shifts()
		{
			Save(ann, Day.AddHours(7), Day.AddHours(12));
			Save(bob, Day.AddHours(7), Day.AddHours(12));
			Clock(true, ann, Day.AddDays(1).AddHours(7));
			var view = new TestTimesheetView();
			Go<ITimesheetView>("Attendance/Timesheet/Start", view);
			view.WaitShown();

			// Filtering on picking keeps Ann, whose work type it is, and drops Bob; Ann's clock-on
			// the next day has no end, so that day gives no entry and her sheet holds only Day.
			view.Load(Day, Day.AddDays(6), picking);
			view.WaitShown();

			var sheet = Assert.Single(view.Timesheets);
			Assert.Equal((ann.Guid, Day), (sheet.Picker.Guid, Assert.Single(sheet.Entries).Date));
		}

		/// <summary>
		/// The waits come before any import so that Pickers holds the list the presenter supplied,
		/// which ImportFile matches stickers against.
		/// </summary>
		TestImportTimeView OpenImport()
		{
			var view = new TestImportTimeView();
			Go<IImportTimeView>("Attendance/ImportTime/Show", view);
			view.WaitShown();
			view.WaitShown();
			return view;
		}

		[Fact]
		public void Time_imported_from_a_file_is_stored_for_the_active_pickers_it_names_only()
		{
			// Cal is inactive and sticker 55 names nobody, so only the sticker 7 line should
			// become time; the Time table is queried directly to prove no other row was written.
			db.Insert(new PickerData { Guid = Guid.NewGuid(), Sticker = "9", Forename = "Cal", Active = false });
			var file = Path.Combine(TestApp.Folder, "time.csv");
			File.WriteAllLines(file, new[] { "7,7.5", "9,4", "55,8" });
			var view = OpenImport();

			view.ImportFile(Day.AddHours(16), file);

			var time = Assert.Single(Stored(ann, Day, Day));
			Assert.Single(db.Query<TimeData>("SELECT * FROM Time"));
			// Importing at 16:00 still yields Day as date and 7:00 as start; 7.5 hours is 450
			// minutes, so the entry ends at 14:30 and Total is 450 even though Ann's work type has
			// a break due inside.
			Assert.Equal((ann.Guid, Day, Day.AddHours(7), Day.AddHours(14.5), 450), (time.PickerGuid, time.Date, time.StartTime, time.EndTime, time.Total));
		}

		[Fact]
		public void A_second_import_for_the_day_replaces_the_pickers_time()
		{
			var file = Path.Combine(TestApp.Folder, "time.csv");
			File.WriteAllLines(file, new[] { "7,7.5" });
			var view = OpenImport();
			view.ImportFile(Day, file);
			// The second file gives 2 hours for the same picker and day; the earlier 450 minute
			// entry is replaced, leaving one entry ending at 9:00 with 120.
			File.WriteAllLines(file, new[] { "7,2" });

			view.ImportFile(Day, file);

			var time = Assert.Single(Stored(ann, Day, Day));
			Assert.Equal((Day.AddHours(9), 120), (time.EndTime, time.Total));
		}

		/// <summary>
		/// Test double for the calendar: the presenter sets its delegate properties and calls
		/// Setup, ShowAttendance, SetDate and SetMinDate; the test reads the stored lists and
		/// invokes the delegates as the user would.
		/// </summary>
		public class TestAttendanceView : TestView, IAttendanceView
		{
			public List<WorkTypeData> WorkTypes;
			public List<AttendanceType> AttendanceTypes;
			public List<Attendance.Data.Attendance> Attendance;
			public List<TimeData> Times;
			public DateTime? Date;
			public DateTime? MinDate;

			public Action<DateTime, DateTime> ShowDate { get; set; }
			public Action<TimeData, bool> SaveTimeEntry { get; set; }
			public Action<TimeData> DeleteTimeEntry { get; set; }
			public Action<Attendance.Data.Attendance> SaveAttendanceEntry { get; set; }
			public Action<Attendance.Data.Attendance> DeleteAttendanceEntry { get; set; }

			/// <summary>
			/// Keeps the work and attendance type lists without signalling Show, so no wait pairs
			/// with this call.
			/// </summary>
			public void Setup(List<WorkTypeData> workTypes, List<AttendanceType> attendanceTypes, List<Houses.Data.HouseData> houses, bool allowShowHouses)
			{
				WorkTypes = workTypes;
				AttendanceTypes = attendanceTypes;
			}

			public void ShowAttendance(List<Attendance.Data.Attendance> data, List<TimeData> times, List<PickerData> pickers)
			{
				Attendance = data;
				Times = times;
				Show();
			}

			public void SetDate(DateTime date)
			{
				Date = date;
				Show();
			}

			/// <summary>
			/// Invokes ShowDate and blocks until the next Show signal, which ShowAttendance gives,
			/// so the lists are current when it returns.
			/// </summary>
			public void Load(DateTime from, DateTime to)
			{
				ShowDate(from, to);
				WaitShown();
			}

			/// <summary>
			/// Gives no Show signal, so MinDate is read after the other waits rather than waited
			/// on.
			/// </summary>
			public void SetMinDate(DateTime date) => MinDate = date;
		}

		/// <summary>
		/// Test double for record time: status answers arrive through SetStatus after GetStatus is
		/// raised, so a semaphore pairs each Status call with its answer.
		/// </summary>
		public class TestRecordTimeView : TestView, IRecordTimeView
		{
			/// <summary>
			/// Starts at zero, so each Wait blocks until SetStatus releases once.
			/// </summary>
			readonly SemaphoreSlim status = new SemaphoreSlim(0);
			List<TimeData> time;
			public List<PickerData> Pickers;

			public event Action<PickerData, DateTime> GetStatus;
			public event Action<PickerData, DateTime, WorkTypeData> ClockOn;
			public event Action<PickerData, DateTime, WorkTypeData> ClockOff;

			public void Show(List<PickerData> pickers, List<WorkTypeData> workTypes)
			{
				Pickers = pickers;
				Show();
			}

			public void SetStatus(PickerData pickerData, List<TimeData> time)
			{
				this.time = time;
				status.Release();
			}

			/// <summary>
			/// Raises GetStatus, then waits up to ten seconds for SetStatus; a timeout fails the
			/// assert instead of returning an old list.
			/// </summary>
			public List<TimeData> Status(PickerData picker, DateTime at)
			{
				GetStatus(picker, at);
				Assert.True(status.Wait(TimeSpan.FromSeconds(10)));
				return time;
			}

			/// <summary>
			/// Passes a null work type, leaving the choice of type to the presenter.
			/// </summary>
			public void Clock(bool on, PickerData picker, DateTime at) => (on ? ClockOn : ClockOff)(picker, at, null);
		}

		/// <summary>
		/// Test double for the timesheet screen: the first Show reports the setting flags, the
		/// second the sheets for a loaded range.
		/// </summary>
		public class TestTimesheetView : TestView, ITimesheetView
		{
			public List<Timesheet> Timesheets;
			public bool ShowSignBox;
			public bool ShowBreaks;

			/// <summary>
			/// Set by the presenter; tests invoke it with a date range and an optional work type
			/// filter.
			/// </summary>
			public Action<DateTime, DateTime, WorkTypeData> Load { get; set; }

			public void Show(List<WorkTypeData> workTypes, bool showSignBox, bool showBreaks, Setting setting)
			{
				ShowSignBox = showSignBox;
				ShowBreaks = showBreaks;
				Show();
			}

			public void Show(List<Timesheet> timesheets)
			{
				Timesheets = timesheets;
				Show();
			}
		}

		/// <summary>
		/// Test double for import: keeps the pickers it is shown and turns a CSV file into the rows
		/// one Import event carries.
		/// </summary>
		public class TestImportTimeView : TestView, IImportTimeView
		{
			public List<PickerData> Pickers = new List<PickerData>();

			public event Action<DateTime, List<Tuple<PickerData, int>>> Import;

			public void Show(List<Tuple<PickerData, int>> data)
			{
			}

			public void Show(List<PickerData> pickers)
			{
				Pickers = pickers;
				Show();
			}

			/// <summary>
			/// Each line is sticker,hours. Lines whose sticker matches no shown picker are dropped;
			/// the rest become minutes, e.g. "7.5" gives 450, with any fraction of a minute cut off
			/// by the int cast. All rows go out in one Import event for the given date.
			/// </summary>
			public void ImportFile(DateTime date, string file)
			{
				var rows = new List<Tuple<PickerData, int>>();
				foreach (var parts in File.ReadAllLines(file).Select(l => l.Split(',')))
				{
					var picker = Pickers.FirstOrDefault(p => p.Sticker == parts[0]);
					if (picker != null)
						rows.Add(Tuple.Create(picker, (int)(decimal.Parse(parts[1]) * 60)));
				}
				Import(date, rows);
			}
		}
	}
}
