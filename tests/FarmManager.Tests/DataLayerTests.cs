/*
 * Exercises the database layer against a fresh store started with the shell and houses modules.
 * The tests cover how entities are written to text columns, how scalars and unmapped queries are
 * read back, how a dropped mapped column is restored, how failures surface and how the encrypted
 * file reopens. The constructor starts the app and keeps the IDatabase, and Dispose closes it, so
 * xUnit gives each test its own database. The last test goes through the request dispatcher with a
 * handler that inserts and then throws, and checks that nothing stays written.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Houses;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Startup;
using Xunit;

namespace ValreTra.FarmManager.Tests
{
	public class AddHouseThenFailRequest : Request
	{
		public HouseData House { get; set; }
	}

	/// <summary>
	/// Inserts through the Database its base class supplies and then always throws, giving the
	/// failing-request test a write that has to be undone.
	/// </summary>
	public class AddHouseThenFailRequestHandler : DatabaseRequestHandler<AddHouseThenFailRequest, Response>
	{
		public AddHouseThenFailRequestHandler(IDatabase database) : base(database)
		{
		}

		public override Response Handle(AddHouseThenFailRequest request)
		{
			Database.Insert(request.House);
			throw new InvalidOperationException("after the insert");
		}
	}

	public class DataLayerTests : IDisposable
	{
		readonly IDatabase db;

		public DataLayerTests()
		{
			db = TestApp.StartWithDatabase(new ShellModule(), new HousesModule());
		}

		public void Dispose() => db.Dispose();

		/// <summary>
		/// Each call makes a house with new Guids for itself and its farm, so inserts collide only
		/// when the same object is inserted twice.
		/// </summary>
		static HouseData NewHouse(string name) => new HouseData { Guid = Guid.NewGuid(), FarmGuid = Guid.NewGuid(), Name = name, Area = 120, Active = "Y" };

		[Fact]
		public void An_entity_round_trips_in_the_sync_wire_format()
		{
			var farm = new FarmData { Guid = Guid.NewGuid(), Name = "Hill Farm", Currency = "EUR", Active = true, Unit = WeightUnit.Lb };
			var cycle = new HouseCycleData { Guid = Guid.NewGuid(), HouseGuid = Guid.NewGuid(), FillDate = new DateTime(2026, 3, 1, 8, 30, 0), CompostWeight = 12.5m, CompostHasSupplement = false };
			db.Insert(farm);
			db.Insert(cycle);

			// Guids are stored as upper-case text, the Active and compost-supplement booleans as Y
			// or N, the weight unit as a letter and dates as ISO text without an offset.
			Assert.Equal(farm.Guid.ToString().ToUpperInvariant(), db.ExecuteScalar<string>("SELECT FRM_GUID FROM Farm"));
			Assert.Equal("Y", db.ExecuteScalar<string>("SELECT FRM_ACTIVE FROM Farm WHERE FRM_GUID = ?", farm.Guid));
			Assert.Equal("L", db.ExecuteScalar<string>("SELECT FRM_WEIGHT_UNIT FROM Farm"));
			Assert.Equal("2026-03-01T08:30:00", db.ExecuteScalar<string>("SELECT HCY_FILL_DATE FROM HouseCycle"));
			Assert.Equal("N", db.ExecuteScalar<string>("SELECT HCY_COMPOST_SUPPLEMENT FROM HouseCycle"));

			var read = db.Get<HouseCycleData>(cycle.Guid);
			// Reading back must restore the typed values, and Moisture, which was never set, stays
			// null.
			Assert.Equal(cycle.FillDate, read.FillDate);
			Assert.Equal(12.5m, read.CompostWeight);
			Assert.False(read.CompostHasSupplement);
			Assert.Null(read.Moisture);

			farm.Unit = WeightUnit.Kg;
			farm.Active = false;
			Assert.True(db.Update(farm));
			// The row is found only if the false argument is bound in the same Y/N form that the
			// column holds.
			var queried = db.Query<FarmData>("SELECT * FROM Farm WHERE FRM_ACTIVE = ?", false).Single();
			Assert.Equal(WeightUnit.Kg, queried.Unit);

			db.Delete(farm);
			Assert.Null(db.Get<FarmData>(farm.Guid));
		}

		[Fact]
		public void Scalars_of_null_or_no_row_are_the_default()
		{
			// MAX over an empty table yields one NULL row, which comes back as 0 for int; a NULL
			// decimal? stays null, and a query with no row at all gives null for string.
			Assert.Equal(0, db.ExecuteScalar<int>("SELECT MAX(HSE_AREA) FROM House"));
			Assert.Null(db.ExecuteScalar<decimal?>("SELECT HCY_MOISTURE FROM HouseCycle"));
			Assert.Null(db.ExecuteScalar<string>("SELECT HSE_NAME FROM House WHERE HSE_AREA = ?", 1));
		}

		[Fact]
		public void Query_fills_an_unmapped_class_by_column_name()
		{
			db.Insert(NewHouse("House 1"));

			// The aliases differ in case from the properties Name and Area, so the test expects
			// columns to be matched by name regardless of case.
			var row = db.Query<NameAndArea>("SELECT HSE_NAME AS name, HSE_AREA AS AREA FROM House").Single();

			Assert.Equal("House 1", row.Name);
			Assert.Equal(120, row.Area);
		}

		[Fact]
		public void CreateTable_adds_a_mapped_column_the_table_lacks()
		{
			// Dropping the column leaves a table that lacks a mapped column; the later Get of
			// LastFillDate shows that CreateTable added it back.
			db.Execute("ALTER TABLE House DROP COLUMN HSE_LAST_FILL_DATE");

			Assert.Equal(CreateTableResult.Created, db.CreateTable<HouseData>());
			var house = NewHouse("House 2");
			house.LastFillDate = new DateTime(2026, 1, 2);
			db.Insert(house);
			Assert.Equal(house.LastFillDate, db.Get<HouseData>(house.Guid).LastFillDate);
		}

		[Fact]
		public void A_constraint_failure_is_a_SQLiteException_with_its_result()
		{
			var house = NewHouse("House 3");
			db.Insert(house);

			// Inserting the same object again repeats its Guid key, so the store rejects the row
			// with a constraint result.
			var ex = Assert.Throws<SQLiteException>(() => db.Insert(house));

			Assert.Equal(SQLite3.Result.Constraint, ex.Result);
		}

		[Fact]
		public void The_database_opens_only_with_its_password()
		{
			db.Insert(NewHouse("House 4"));
			// The shared database is closed before the file is opened again, first with a wrong
			// password that must fail and then with the one InitializeDatabaseStep supplies.
			db.Dispose();
			var file = $"{TestApp.Folder}\\fm.db";

			Assert.ThrowsAny<Exception>(() => new SQLiteDatabase(file, "another password"));
			using (var reopened = new SQLiteDatabase(file, InitializeDatabaseStep.GetPassword()))
				Assert.Equal(1, reopened.ExecuteScalar<int>("SELECT COUNT(*) FROM House"));
		}

		[Fact]
		public void A_failing_database_request_leaves_nothing_written()
		{
			var done = new ManualResetEventSlim();
			Exception error = null;
			// The callback runs off the test thread, so the exception is handed over through the
			// event and checked only after Wait succeeds.
			ServiceLocator.Current.GetInstance<IRequestDispatcher>().Execute<AddHouseThenFailRequest, Response>(
				new AddHouseThenFailRequest { House = NewHouse("House 5") }, (req, res, ex) => { error = ex; done.Set(); });

			Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
			Assert.IsType<InvalidOperationException>(error);
			// No house row and no open transaction show that the insert was undone when the
			// handler threw.
			Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM House"));
			Assert.False(db.IsInTransaction);
		}

		public class NameAndArea
		{
			public string Name { get; set; }
			public int Area { get; set; }
		}
	}
}
