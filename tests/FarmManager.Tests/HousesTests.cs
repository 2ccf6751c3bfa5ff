/*
 * Drives the houses module end to end. Each test starts the app with all modules and adds data,
 * either through the requests the application uses or by inserting synced rows straight into the
 * database. It then follows a route and checks what the controller hands to a test view. Run
 * executes a request and returns its response. The HousesTestView subclasses register themselves
 * for their view interface before navigation, and Loaded turns true once their data arrives. Tests
 * that expect a reload clear the view's list, publish an event and wait with Until for the list to
 * be filled again. Weights in the assertions are cup counts times the product weight given to
 * AddProduct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Houses.Controllers;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.UI;
using Xunit;
using static ValreTra.FarmManager.Tests.TestApp;

namespace ValreTra.FarmManager.Tests
{
	public class HousesTests : IDisposable
	{
		/// <summary>
		/// A fixed reference date, so fill and pick dates are set relative to it and the expected
		/// dates are exact.
		/// </summary>
		static readonly DateTime Day = new DateTime(2026, 3, 20);

		readonly IDatabase db;
		readonly Guid farm;
		/// <summary>
		/// Counts the products added by this test instance, so each one gets the next Order value.
		/// </summary>
		int products;

		public HousesTests()
		{
			db = StartWithAllModules();
			// Suppliers, totals and picks are inserted under the farm of the user the service
			// returns.
			farm = ServiceLocator.Current.GetInstance<IUserService>().User.FarmGuid;
		}

		public void Dispose() => db.Dispose();

		[Fact]
		public void Houses_lists_the_added_houses_by_name_and_shows_an_update()
		{
			AddHouse("House 2", 300);
			var house = AddHouse("House 1", 250);
			var view = Show(new TestHousesView(), "Houses/Houses/Start");
			// House 1 was added second but is listed first, so the list is sorted by name.
			Assert.Equal(new[] { "House 1", "House 2" }, view.Houses.Select(h => h.Name));
			Assert.All(view.Houses, h => Assert.Equal("Y", h.Active));

			house.Name = "House 3";
			house.Area = 275;
			house.Active = "N";
			Run<UpdateHouseRequest, UpdateHouseResponse>(new UpdateHouseRequest { House = house });
			view = Show(new TestHousesView(), "Houses/Houses/Start");

			// Once renamed to House 3, the updated house sorts after House 2, which puts it at
			// index 1.
			Assert.Equal(new[] { "House 2", "House 3" }, view.Houses.Select(h => h.Name));
			Assert.Equal(275, view.Houses[1].Area);
			Assert.Equal("N", view.Houses[1].Active);
		}

		[Fact]
		public void Cycle_home_shows_the_current_cycles_with_their_flushes_and_reloads_when_a_house_is_filled()
		{
			// Stores the hidden-columns setting as serialized JSON before the cycle home opens, so
			// the view is given that list.
			Run<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("HouseCycleHome.HiddenColumns", JsonSerialization.Serialize(new List<string> { "Moisture" })));
			var house = AddHouse("House 1", 200);
			var old = Fill(house, Day.AddMonths(-3), 40m);
			// A second fill on Day-20 ends the first cycle on the day before, Day-21, and leaves
			// only the new cycle current.
			var cycle = Fill(house, Day.AddDays(-20), 40m);
			var product = AddProduct("Closed cup", 2m, 0.5m);
			Picked(cycle, Day, 1, (product, 100));
			Picked(cycle, Day.AddDays(1), 1, (product, 50));
			Picked(cycle, Day.AddDays(9), 2, (product, 60));
			var (view, _) = ShowCycleHome();

			var shown = Assert.Single(view.Cycles);
			Assert.Equal(cycle.Guid, shown.Guid);
			Assert.Equal(Day.AddDays(-21), db.Get<HouseCycleData>(old.Guid).EndDate);
			// Yield is all 210 cups at weight 2, which is 420. By flush that is 150 cups (300) and
			// 60 cups (120), and the picking cost is 210 cups at 0.5, which is 105.
			Assert.Equal(420m, shown.Yield);
			Assert.Equal(new[] { 300m, 120m }, shown.Flushes.Select(f => f.Weight));
			Assert.Equal(105m, shown.PickingCost);
			Assert.Equal(new[] { "Moisture" }, view.HiddenColumns);

			// Clearing the list lets Until detect that the HouseFilled event made the controller
			// load the cycles again.
			view.Cycles = null;
			Fill(AddHouse("House 2", 100), Day, 20m);
			Publish(new HouseFilled());
			Until(() => view.Cycles != null);
			// House 2, filled on Day, now comes before House 1, which was filled on Day-20.
			Assert.Equal(new[] { "House 2", "House 1" }, view.Cycles.Select(c => c.HouseName));
		}

		[Fact]
		public void Cycle_home_leaves_out_the_sale_value_per_weight_of_a_currency_with_no_picked_weight()
		{
			Container.Current.RegisterInstance<ICurrencyResolver>(new CurrencyCodeMapper());
			var cycle = Fill(AddHouse("House 1", 200), Day.AddDays(-20), 40m);
			// Punnet has weight 0 and a GBP price, so that currency has no picked weight to divide
			// its value by.
			Picked(cycle, Day, 1, (AddProduct("Closed cup", 2m, 0.5m), 100), (AddProduct("Punnet", 0m, 0.5m, currency: "GBP"), 10));

			var shown = Assert.Single(ShowCycleHome().Item1.Cycles);

			// The EUR price is twice the picking value, 1.0 per cup of weight 2, which is 0.500
			// per kg; at about 0.4536 kg per lb that is 0.227, and no GBP figure appears.
			Assert.Equal(("0.500", "0.227"), (shown.SaleValuePerWeightKg, shown.SaleValuePerWeightLb));
		}

		[Fact]
		public void The_cycle_filter_offers_every_house_and_the_composters_and_narrows_the_cycles()
		{
			var composter = AddSupplier("Compost Co", SupplierType.Compost);
			AddSupplier("Peat Co", SupplierType.Peat);
			var first = AddHouse("House 1", 200);
			Fill(first, Day, 40m, composter);
			Fill(AddHouse("House 2", 200), Day.AddDays(-40), 40m);
			AddHouse("House 3", 200);
			var (view, filter) = ShowCycleHome();
			// All three houses are offered, House 3 included although it has no cycle, but only
			// the composter a cycle used; the peat supplier is left out.
			Assert.Equal(3, filter.Stats.Houses.Count);
			Assert.Equal(new[] { "Compost Co" }, filter.Stats.UsedComposters.Select(s => s.Name));
			// Only the two filled houses have cycles to show.
			Assert.Equal(2, view.Cycles.Count);

			view.Cycles = null;
			// Filtering current cycles by the used composter leaves only the cycle filled with it.
			Publish(new FilterCycles { CurrentCycles = true, SelectedComposters = filter.Stats.UsedComposters });
			Until(() => view.Cycles != null);
			Assert.Equal(first.Guid, Assert.Single(view.Cycles).HouseGuid);

			view.Cycles = null;
			// Only House 2's fill on Day-40 falls between Day-50 and Day-30.
			Publish(new FilterCycles { DateSearch = true, FillDateSearch = true, FromDate = Day.AddDays(-50), ToDate = Day.AddDays(-30) });
			Until(() => view.Cycles != null);
			Assert.Equal("House 2", Assert.Single(view.Cycles).HouseName);
		}

		[Fact]
		public void A_cycle_shows_its_details_with_the_suppliers_by_type_and_saves_an_update()
		{
			var composter = AddSupplier("Compost Co", SupplierType.Compost);
			var peat = AddSupplier("Peat Co", SupplierType.Peat);
			var house = AddHouse("House 1", 200);
			// The cycle gets the compost supplier and the type White, which the details view must
			// list.
			var cycle = Fill(house, Day.AddDays(-20), 40m, composter, "White");
			Picked(cycle, Day, 1, (AddProduct("Closed cup", 2m, 0.5m), 100));
			var view = ShowCycle(cycle);
			Assert.Equal("House 1", view.Details.HouseName);
			// Suppliers are split by type: compost suppliers go to Compost and peat suppliers to
			// Casing.
			Assert.Equal(new[] { "Compost Co" }, view.Compost.Select(s => s.Name));
			Assert.Equal(new[] { "Peat Co" }, view.Casing.Select(s => s.Name));
			Assert.Contains("White", view.Types);
			// One flush of 100 cups at weight 2.
			Assert.Equal(200m, Assert.Single(view.Details.Flushes).Weight);

			var edited = view.Details.Cycle;
			edited.Notes = "Good crop";
			edited.CasingSupplier = peat.Guid;
			// DoCycleUpdate is the action the controller gave the view. The save completes later,
			// so the test polls the stored row.
			view.DoCycleUpdate(edited);
			Until(() => db.Get<HouseCycleData>(cycle.Guid).Notes == "Good crop");
			Assert.Equal(peat.Guid, db.Get<HouseCycleData>(cycle.Guid).CasingSupplier);
		}

		[Fact]
		public void A_flush_totals_its_days_and_gives_each_picker_the_area_last_set()
		{
			var house = AddHouse("House 1", 200);
			var cycle = Fill(house, Day.AddDays(-20), 40m);
			var product = AddProduct("Closed cup", 2m, 0.5m);
			PickerData a = AddPicker("A"), b = AddPicker("B");
			Picked(cycle, Day, 1, (product, 100));
			Picked(cycle, Day.AddDays(1), 1, (product, 50));
			Picked(cycle, Day.AddDays(9), 2, (product, 10));
			PickedBy(a, house, Day, product, 60);
			PickedBy(b, house, Day, product, 40);
			PickedBy(a, house, Day.AddDays(1), product, 50);
			// Picker A's area is set twice; the assertions expect the last value, 120, and a
			// single stored row for A.
			foreach (var (picker, area) in new[] { (a, 80m), (a, 120m), (b, 80m) })
				Run<UpdateFlushAreaRequest, UpdateFlushAreaResponse>(new UpdateFlushAreaRequest(cycle.Guid, house.Guid, picker.Guid, 1, area));

			var flush = ShowCycle(cycle).Details.Flushes.First();

			// Flush 1 covers the totals of Day and Day+1, 150 cups or 300, and ends on its last
			// picking day; the Day+9 total belongs to flush 2.
			Assert.Equal((300m, Day, Day.AddDays(1)), (flush.Weight, flush.StartDate, flush.EndDate));
			// Each tuple is sticker, area and picked weight: A picked 110 cups (220) and B picked
			// 40 cups (80).
			Assert.Equal(new[] { ("A", 120m, 220m), ("B", 80m, 80m) }, flush.PickerTotals.Select(t => (t.Item1, t.Item3, t.Item4.Sum(p => p.Quantity * p.ProductWeight))));
			// The second area for A replaced the first rather than adding another row.
			Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM HouseCycleFlushArea WHERE HFA_PKR_GUID = ?", a.Guid));
		}

		[Fact]
		public void Deleting_a_cycle_with_flushes_takes_it_off_the_cycle_home_and_keeps_its_totals()
		{
			var house = AddHouse("House 1", 200);
			var cycle = Fill(house, Day.AddDays(-20), 40m);
			Picked(cycle, Day, 1, (AddProduct("Closed cup", 2m, 0.5m), 100));
			var (home, _) = ShowCycleHome();
			Assert.Single(home.Cycles);
			var view = ShowCycle(cycle);
			Assert.NotEmpty(view.Details.Flushes);

			home.Cycles = null;
			view.DeleteCycle(view.Details.Cycle);
			Until(() => home.Cycles != null);

			Assert.Empty(home.Cycles);
			Assert.Empty(Run<GetHouseCyclesRequest, GetHouseCyclesResponse>(new GetHouseCyclesRequest { House = house.Guid }).Cycles);
			// The house total stays in the database even though the cycle no longer appears in
			// either list.
			Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM HouseTotal WHERE HTL_HCY_GUID = ?", cycle.Guid));
		}

		[Fact]
		public void Flush_yield_targets_give_each_picker_yield_per_metre_and_per_tonne_of_compost_in_the_area()
		{
			var house = AddHouse("House 1", 200);
			var cycle = Fill(house, Day.AddDays(-20), 20m);
			var product = AddProduct("Closed cup", 2m, 0.5m);
			PickerData a = AddPicker("A"), supervisor = AddPicker("S");
			Picked(cycle, Day, 1, (product, 30));
			Picked(cycle, Day.AddDays(1), 1, (product, 20));
			PickedBy(a, house, Day, product, 30);
			PickedBy(a, house, Day.AddDays(1), product, 20);
			Run<UpdateFlushAreaRequest, UpdateFlushAreaResponse>(new UpdateFlushAreaRequest(cycle.Guid, house.Guid, a.Guid, 1, 50m));
			// Sets flush 1's target yield, supervisor and target value per metre, which the view
			// reports back.
			Run<UpdateHouseCycleFlushRequest, UpdateHouseCycleFlushResponse>(new UpdateHouseCycleFlushRequest(cycle.Guid, house.Guid, 1, 5000m, supervisor, 1.5m));

			// The route passes the date, house, flush number and cycle as query values; Day+1 is
			// the second day of flush 1.
			var info = Show(new TestFlushYieldTargetView(), $"Houses/FlushYieldTarget/Start?date={Day.AddDays(1):yyyy-MM-dd}&house={house.Guid}&flush=1&cycle={cycle.Guid}").Info;

			Assert.Equal((2, 5000m, 1.5m, supervisor.Guid), (info.DayOfFlush, info.TargetYield, info.TargetValuePerMeter, info.Supervisor.Guid));
			var picker = Assert.Single(info.PickerYield);
			// Flush yield is 50 cups at weight 2, which is 100. The 20 cups of that date give 40,
			// and the value is 50 cups at 0.5, which is 25.
			Assert.Equal((100m, 40m, 25m), (picker.FlushYield, picker.DateYield, picker.FlushValue));
			// Per metre is 100 over the picker's area of 50. Per tonne divides 100 by the compost
			// in that area, 20 tonnes times 50 of the house's 200, which is 5.
			Assert.Equal(2m, picker.FlushYieldPerMeter);
			Assert.Equal(20m, picker.FlushYieldPerTonne);

			// The Day+2 pick is queried as flush 2 and counts only there, so flush and date yield
			// are both 10 cups, which is 20.
			PickedBy(a, house, Day.AddDays(2), product, 10);
			info = Show(new TestFlushYieldTargetView(), $"Houses/FlushYieldTarget/Start?date={Day.AddDays(2):yyyy-MM-dd}&house={house.Guid}&flush=2&cycle={cycle.Guid}").Info;
			picker = Assert.Single(info.PickerYield);
			Assert.Equal((20m, 20m), (picker.FlushYield, picker.DateYield));
		}

		[Fact]
		public void A_cycle_estimate_is_per_tonne_times_the_compost_and_per_metre_times_the_area()
		{
			var house = AddHouse("House 1", 200);
			var cycle = Fill(house, Day.AddDays(-20), 40m);
			// Inserted directly with per-tonne and per-metre figures for Day.
			db.Insert(new HouseEstimate { Guid = Guid.NewGuid(), HouseGuid = house.Guid, HouseCycleGuid = cycle.Guid, Date = Day, WeightPerTonne = 25m, WeightPerMeter = 4m });

			var estimates = ShowCycle(cycle).Details.DailyTotals.Where(s => s.Item1.StartsWith("Estimate")).ToList();

			// 25 per tonne times 40 of compost is 1000, and 4 per metre times an area of 200 is
			// 800.
			Assert.Equal(new[] { ("Estimate", 1000d), ("Estimate per metre", 800d) }, estimates.Select(s => (s.Item1, Assert.Single(s.Item2).Item2)));
		}

		[Fact]
		public void House_overview_totals_each_house_on_the_last_date_picked()
		{
			var first = Fill(AddHouse("House 1", 200), Day.AddDays(-20), 40m);
			var second = Fill(AddHouse("House 2", 200), Day.AddDays(-20), 40m);
			ProductData closed = AddProduct("Closed cup", 2m, 0.5m, "Closed"), open = AddProduct("Open", 1m, 0.25m);
			Picked(first, Day, 1, (closed, 10), (open, 20));
			Picked(second, Day, 1, (closed, 5));
			// House 2 also has a larger total on Day-1, which must not count because Day is the
			// last date picked.
			Picked(second, Day.AddDays(-1), 1, (closed, 50));
			db.Insert(new PickingHouseTotalData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = first.HouseGuid, Date = Day, ProductGuid = closed.Guid, Quantity = 10 });

			var view = Show(new TestOverviewView(), "Houses/Overview/Start");

			// Both ends of the range are set to Day, the last date any house was picked.
			Assert.Equal((Day, Day), (view.From, view.To));
			// House 1 is 10 closed cups (20) plus 20 open (20). House 2 is 5 closed cups on Day
			// (10).
			Assert.Equal(new[] { ("House 1", 40m), ("House 2", 10m) }, view.Totals.Select(t => (t.HouseName, t.Weight)));
			// Percentages are by weight: each product gives 20 of House 1's 40.
			Assert.Equal(new[] { ("Closed cup", 50m), ("Open", 50m) }, view.Totals[0].Products.Select(p => (p.ProductName, p.Percentage)));
			// Prices are keyed by currency; both products are priced in EUR, so that entry holds
			// the whole 40.
			Assert.Equal(40m, view.Totals[0].Prices["EUR"].Weight);
		}

		static void Publish<T>(T message) => ServiceLocator.Current.GetInstance<IEventAggregator>().Publish(message);

		/// <summary>
		/// Registers the view for its interface, follows the route and waits for the view's data.
		/// </summary>
		static TView Show<TView>(TView view, string route) where TView : HousesTestView
		{
			view.Register();
			Navigator.Go(route);
			// Controllers answer asynchronously, so this waits until the view's data has arrived.
			Until(() => view.Loaded);
			return view;
		}

		(TestCycleHomeView, TestCycleHomeFilterView) ShowCycleHome()
		{
			var filter = new TestCycleHomeFilterView();
			filter.Register();
			// The filter view is registered before the route runs so the cycle home can hand it
			// the filter data, and both views are then waited for.
			var view = Show(new TestCycleHomeView(), "Houses/CycleHome/Show");
			Until(() => filter.Loaded);
			return (view, filter);
		}

		TestCycleView ShowCycle(HouseCycleData cycle) => Show(new TestCycleView(), $"Houses/Cycle/Start?cycleGuid={cycle.Guid}&houseGuid={cycle.HouseGuid}");

		HouseData AddHouse(string name, int area)
		{
			var house = new HouseData { Name = name, Area = area };
			// The same object is returned, so callers see whatever the request stored on it.
			Run<AddHouseRequest, AddHouseResponse>(new AddHouseRequest { House = house });
			return house;
		}

		HouseCycleData Fill(HouseData house, DateTime date, decimal compost, SupplierData composter = null, string type = null)
		{
			// The cycle's area is taken from the house.
			var request = new AddCycleRequest { House = house, FillDate = date, Area = house.Area, CompostWeight = compost, CompostSupplier = composter, Type = type };
			return Run<AddCycleRequest, AddCycleResponse>(request).Cycle;
		}

		SupplierData AddSupplier(string name, SupplierType type)
		{
			var supplier = new SupplierData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = name, Type = type };
			db.Insert(supplier);
			return supplier;
		}

		static PickerData AddPicker(string sticker)
		{
			// The sticker doubles as the forename, so the flush totals can be checked by sticker.
			var picker = new PickerData { Sticker = sticker, Forename = sticker, Surname = "Test" };
			Run<AddPickerRequest, AddPickerResponse>(new AddPickerRequest { Picker = picker });
			return picker;
		}

		ProductData AddProduct(string name, decimal weight, decimal pickingValue, string category = null, string currency = "EUR")
		{
			// Price is twice the picking value, and each product gets the next Order.
			var product = new ProductData { Name = name, Weight = weight, PickingValue = pickingValue, Price = pickingValue * 2, PriceCurrency = currency, Order = ++products, Category = category, Active = true, IsPicked = true };
			Run<AddProductRequest, AddProductResponse>(new AddProductRequest { Product = product });
			// Adding a product records an audit row. Its Guid is copied onto the product because
			// totals and picks refer to it.
			product.ProductAuditGuid = db.ExecuteScalar<Guid>("SELECT PRA_GUID FROM ProductAudit WHERE PRA_PRD_GUID = ?", product.Guid);
			return product;
		}

		/// <summary>
		/// The day's house total of a cycle, as sync brings it from the farm's server.
		/// </summary>
		void Picked(HouseCycleData cycle, DateTime date, int flush, params (ProductData Product, int Quantity)[] items)
		{
			// Weight is the sum of each product's weight times its quantity, stored as float.
			var total = new HouseTotalData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = cycle.HouseGuid, HouseCycleGuid = cycle.Guid, Date = date, Flush = flush, Weight = (float)items.Sum(i => i.Product.Weight * i.Quantity) };
			db.Insert(total);
			foreach (var (product, quantity) in items)
				db.Insert(new HouseTotalDetailData { Guid = Guid.NewGuid(), HouseTotalGuid = total.Guid, ProductGuid = product.Guid, ProductAuditGuid = product.ProductAuditGuid, Quantity = quantity });
		}

		void PickedBy(PickerData picker, HouseData house, DateTime date, ProductData product, int quantity)
		{
			// One picker's quantity of a product in a house on a date, with CreatedTime set to
			// that date.
			db.Insert(new PickedQuantity { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = house.Guid, PickerGuid = picker.Guid, Date = date, ProductGuid = product.Guid, ProductAuditGuid = product.ProductAuditGuid, Quantity = quantity, CreatedTime = date });
		}
	}

	/// <summary>
	/// Base for the test views: Register puts the view into the container for its interface, and
	/// Loaded reports whether the data the tests wait for has arrived.
	/// </summary>
	public abstract class HousesTestView : TestView
	{
		public abstract bool Loaded { get; }

		public abstract void Register();
	}

	public class TestHousesView : HousesTestView, IHousesView
	{
		public List<HouseData> Houses;

		public override bool Loaded => Houses != null;

		public override void Register() => Container.Current.RegisterInstance<IHousesView>(this);

		public void ShowHouses(List<HouseData> houses) => Houses = houses;
	}

	/// <summary>
	/// Keeps the cycles and hidden columns the cycle home controller sends; the password setter
	/// does nothing.
	/// </summary>
	public class TestCycleHomeView : HousesTestView, ICycleHomeView
	{
		public List<HouseCycle> Cycles;
		public List<string> HiddenColumns;

		public override bool Loaded => Cycles != null;

		public override void Register() => Container.Current.RegisterInstance<ICycleHomeView>(this);

		public Action<HouseCycleData> ViewDetail { get; set; }

		public void Show(List<HouseCycle> list) => Cycles = list;

		public void SetSalesValuePassword(string password)
		{
		}

		public void SetHiddenColumns(List<string> hiddenColumns) => HiddenColumns = hiddenColumns;
	}

	public class TestCycleHomeFilterView : HousesTestView, ICycleHomeFilterView
	{
		public CycleFilterStats Stats;

		public override bool Loaded => Stats != null;

		public override void Register() => Container.Current.RegisterInstance<ICycleHomeFilterView>(this);

		public void Setup(CycleFilterStats filterStats) => Stats = filterStats;
	}

	/// <summary>
	/// Suppliers arrive through set-only properties. The two actions are set by the controller and
	/// invoked by the tests to save or delete a cycle.
	/// </summary>
	public class TestCycleView : HousesTestView, ICycleView
	{
		public List<SupplierData> Casing, Compost;
		public List<string> Types;
		public HouseCycleDetails Details;

		public override bool Loaded => Details != null;

		public override void Register() => Container.Current.RegisterInstance<ICycleView>(this);

		public List<SupplierData> CasingSuppliers { set => Casing = value; }
		public List<SupplierData> CompostSuppliers { set => Compost = value; }

		public void ShowCycleDetails(HouseCycleDetails cycleDetails) => Details = cycleDetails;

		public Action<HouseCycleData> DoCycleUpdate { get; set; }
		public Action<HouseCycleData> DeleteCycle { get; set; }

		public void SetCycleTypes(List<string> types) => Types = types;
	}

	/// <summary>
	/// Keeps only the information passed to Display; categories, pickers and hidden columns are
	/// ignored.
	/// </summary>
	public class TestFlushYieldTargetView : HousesTestView, IFlushYieldTargetView
	{
		public FlushYieldInformation Info;

		public override bool Loaded => Info != null;

		public override void Register() => Container.Current.RegisterInstance<IFlushYieldTargetView>(this);

		public void SetCategories(List<string> categories)
		{
		}

		public void SetPickers(List<PickerData> pickers)
		{
		}

		public void Display(FlushYieldInformation flushYieldInformation) => Info = flushYieldInformation;

		public void SetHiddenColumns(List<string> list)
		{
		}
	}

	/// <summary>
	/// Keeps the date range and the totals the overview controller sends.
	/// </summary>
	public class TestOverviewView : HousesTestView, IOverviewView
	{
		public DateTime From, To;
		public List<HouseTotal> Totals;

		public override bool Loaded => Totals != null;

		public override void Register() => Container.Current.RegisterInstance<IOverviewView>(this);

		public void Display()
		{
		}

		public void SetDate(DateTime fromDate, DateTime toDate) => (From, To) = (fromDate, toDate);

		public void Show(List<HouseTotal> data) => Totals = data;

		public void SetSalesValuePassword(string val)
		{
		}

		public event Action<DateTime, DateTime> DateSelected;
	}
}
