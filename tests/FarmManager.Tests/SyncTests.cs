/*
 * Runs devices of one farm against a TestServer, each started by ProgramStart with its own
 * database and signed in. The tests then drive sync rounds and check the server's request log, the
 * local outbound queue, the anchors and the tables. Starting a second device disposes the first
 * one's database, so later reads through the service locator see the newest device. SyncRound
 * turns a round's published events into a result, which tests check is a SyncEnd or a SyncError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Core.Security;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Sync.Storage;
using Xunit;

namespace ValreTra.FarmManager.Tests
{
	public class SyncTests : IDisposable
	{
		readonly Guid farm = Guid.NewGuid();
		readonly TestServer server;

		public SyncTests()
		{
			// The server is created with a user for this test's farm; one test later changes that
			// user through SetUser.
			server = new TestServer("grower", "secret", farm);
		}

		public void Dispose()
		{
			// Disposes the server and whichever device database is current at the end.
			server.Dispose();
			Container.Current.TryResolve<IDatabase>()?.Dispose();
		}

		/// <summary>
		/// Starts a device of the farm: its own folder, registration and database, used once its
		/// start's own sync round has ended.
		/// </summary>
		ProgramStart Device()
		{
			// The database of any earlier device is disposed before the next one starts.
			Container.Current?.TryResolve<IDatabase>()?.Dispose();
			var app = ProgramStart.Create(server.Name);
			ShellTests.StartAndSignIn(app);
			// Waits up to 30 seconds so the start's pulls are in place before the test acts.
			Assert.True(app.SyncRoundEnded.Wait(TimeSpan.FromSeconds(30)), "the start's sync round did not end");
			return app;
		}

		/// <summary>
		/// Runs one sync round both ways and returns its end or its error. The rounds run one at a
		/// time on the sync queue, each publishing its start, then its end or error, before its
		/// response; a round refused because another was running publishes neither and is asked
		/// for again.
		/// </summary>
		static object SyncRound()
		{
			object result = null;
			var events = ServiceLocator.Current.GetInstance<IEventAggregator>();
			// Each call subscribes anew. A start clears the result, so only the end or error of
			// the round that ran is returned.
			events.Subscribe<SyncStart>(e => result = null);
			events.Subscribe<SyncEnd>(e => result = e);
			events.Subscribe<SyncError>(e => result = e);
			SyncResponse response;
			do
			{
				result = null;
				response = TestApp.Run<SyncRequest, SyncResponse>(new SyncRequest(SyncDirection.Both));
			}
			while (!response.SyncRan && !(result is SyncError));
			return result;
		}

		static void AddHouse(string name)
		{
			var done = new ManualResetEventSlim();
			// Sends the add through the dispatcher and waits up to 10 seconds for its callback;
			// the exception argument is not checked.
			ServiceLocator.Current.GetInstance<IRequestDispatcher>().Execute<AddHouseRequest, AddHouseResponse>(
				new AddHouseRequest { House = new HouseData { Name = name, Area = 300 } }, (req, res, ex) => done.Set());
			Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
		}

		/// <summary>
		/// Counts the sync/in requests that the server's log records as answered with 200.
		/// </summary>
		static int SyncInCalls(TestServer server) => File.ReadAllLines(Path.Combine(server.DataFolder, "requests.log")).Count(l => l.Contains("sync/in -> 200"));

		[Fact]
		public void A_saved_row_reaches_the_farms_other_device_at_its_start_and_a_second_round_sends_nothing_new()
		{
			Device();
			AddHouse("Tunnel 1");
			AddHouse("Tunnel 1a");
			Assert.IsType<SyncEnd>(SyncRound());
			var db = ServiceLocator.Current.GetInstance<IDatabase>();
			// One row remains in the outbound queue after the round, and the next round adds no
			// sync/in call.
			Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM SyncOutboundQueue"));
			var pushes = SyncInCalls(server);
			Assert.IsType<SyncEnd>(SyncRound());
			Assert.Equal(pushes, SyncInCalls(server));

			// The second device's start (its PushStep) pulls the first one's rows.
			Device();
			db = ServiceLocator.Current.GetInstance<IDatabase>();
			Assert.Equal(2, db.ExecuteScalar<int>("SELECT COUNT(*) FROM House"));
			Assert.IsType<SyncEnd>(SyncRound());
			Assert.Equal(new[] { "Tunnel 1", "Tunnel 1a" }, db.Query<HouseData>("SELECT * FROM House ORDER BY HSE_NAME").Select(h => h.Name));
			// The client anchor's last2 is above zero after pulling, and it stays the same when a
			// further round brings nothing.
			var anchor = ServiceLocator.Current.GetInstance<IAnchorStorage>().Load().Client;
			Assert.True(anchor.last2 > 0);
			Assert.IsType<SyncEnd>(SyncRound());
			Assert.Equal(2, db.ExecuteScalar<int>("SELECT COUNT(*) FROM House"));
			Assert.Equal(anchor.last2, ServiceLocator.Current.GetInstance<IAnchorStorage>().Load().Client.last2);
		}

		[Fact]
		public void A_row_queued_for_another_farm_on_the_device_is_not_sent_in_this_farms_round()
		{
			Device();
			var pushes = SyncInCalls(server);
			AddHouse("Tunnel 5");
			// Every queued row is moved to a new farm Guid, so this farm's round has nothing to
			// push.
			ServiceLocator.Current.GetInstance<IDatabase>().Execute("UPDATE SyncOutboundQueue SET OBQ_FRM_GUID = ?", Guid.NewGuid());

			Assert.IsType<SyncEnd>(SyncRound());

			Assert.Equal(pushes, SyncInCalls(server));
		}

		[Fact]
		public void A_pulled_change_to_an_unknown_table_is_applied_after_the_schema_call()
		{
			Device();
			AddHouse("Tunnel 2");
			Assert.IsType<SyncEnd>(SyncRound());

			// The second device's start pulled the row; it is pulled again into a dropped table.
			Device();
			ServiceLocator.Current.GetInstance<IDatabase>().Execute("DROP TABLE House");
			// A new Anchor resets the client's position, so the round pulls the row again and asks
			// the server for the House schema.
			ServiceLocator.Current.GetInstance<IAnchorStorage>().SaveClientAnchor(new Anchor());
			Assert.IsType<SyncEnd>(SyncRound());

			Assert.Equal("Tunnel 2", ServiceLocator.Current.GetInstance<IDatabase>().ExecuteScalar<string>("SELECT HSE_NAME FROM House"));
			Assert.Contains(File.ReadAllLines(Path.Combine(server.DataFolder, "requests.log")), l => l.Contains("sync/schema/House -> 200"));
		}

		[Theory]
		[InlineData("REPLACE", 2, 2)]
		[InlineData("INSERT", 2, 1)]
		[InlineData("INSERT", 4, 2)]
		public void A_malformed_transaction_is_rejected_and_its_batch_rolled_back(string txnType, int priority, int values)
		{
			Device();
			var db = ServiceLocator.Current.GetInstance<IDatabase>();
			var client = ServiceLocator.Current.GetInstance<ISyncClient>();
			var house = Guid.NewGuid().ToString().ToUpperInvariant();

			// A valid insert and a second change, with each case's type, priority and value count,
			// run in one database transaction. The ArgumentException from SaveChange undoes both
			// the inserted house and its queued change.
			Assert.ThrowsAny<ArgumentException>(() => db.RunInTransaction(() =>
			{
				db.Execute("INSERT INTO House (HSE_GUID, HSE_NAME) VALUES (?, ?)", house, "Tunnel 3");
				client.SaveChange(new Transaction { table = "House", txnType = "INSERT", priority = 2, fn = new List<string> { "HSE_GUID", "HSE_NAME" }, fv = new List<string> { house, "Tunnel 3" } });
				client.SaveChange(new Transaction { table = "House", txnType = txnType, priority = priority, fn = new List<string> { "HSE_GUID", "HSE_NAME" }, fv = new[] { house, "Tunnel 3" }.Take(values).ToList() });
			}));

			Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM House"));
			Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM SyncOutboundQueue"));
		}

		[Fact]
		public void A_refused_reauthentication_ends_the_round_with_its_error()
		{
			Device();
			// Changing the user on the server makes the device's stored sign-in fail on the next
			// round.
			server.SetUser("grower", "changed", farm);

			var error = Assert.IsType<SyncError>(SyncRound());

			Assert.IsType<AuthenticationException>(error.Exception);
		}
	}
}
