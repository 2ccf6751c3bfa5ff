/*
 * Runs the picking module end to end inside the started application. Each test seeds a fresh
 * database, either through the same request handlers the app uses (Run) or by inserting rows
 * directly. It then calls a service, or navigates to a route and drives a test view. The presenter
 * reached through Navigator.Go pushes data into the view's Show-style methods, which keep it in
 * public fields; tests poll those fields with Until and set one back to null when they need to
 * wait for a fresh push. View events and callback properties get their handlers only from that
 * presenter, so tests raise them only after navigating. Most expected figures are picked quantity
 * times a product's weight or picking value, built up by the Total and Record helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.UI;
using Xunit;
using static ValreTra.FarmManager.Tests.TestApp;
using PickingRecord = ValreTra.FarmManager.Picking.Data.PickedQuantity;

namespace ValreTra.FarmManager.Tests
{
	/// <summary>
	/// xUnit creates a new instance for each test and calls Dispose after it, so every test works
	/// on its own database from StartWithAllModules and sees no rows from another test.
	/// </summary>
	public class PickingTests : IDisposable
	{
		/// <summary>
		/// Database of the started app, used alongside the service requests to seed rows and to
		/// check stored columns with SQL.
		/// </summary>
		readonly IDatabase db;
		/// <summary>
		/// Farm guid of the signed-in user, stamped on every row the tests insert themselves.
		/// </summary>
		readonly Guid farm;

		public PickingTests()
		{
			// The app must be started before the user service is asked for, because the farm is
			// read from that service's current user.
			db = StartWithAllModules();
			farm = ServiceLocator.Current.GetInstance<IUserService>().User.FarmGuid;
		}

		public void Dispose() => db.Dispose();

		/// <summary>
		/// Adds the picker through the add request rather than an insert. Later tests query the
		/// database by the returned object's Guid, so they rely on the request filling it in.
		/// </summary>
		PickerData AddPicker(string sticker, string name, Guid? workType = null)
		{
			var picker = new PickerData { Sticker = sticker, Forename = name, Surname = "Test", WorkTypeGuid = workType };
			Run<AddPickerRequest, AddPickerResponse>(new AddPickerRequest { Picker = picker });
			return picker;
		}

		/// <summary>
		/// Price is always twice the picking value; no assertion here reads it. Order and category
		/// feed the product list order and the picked-quantity categories.
		/// </summary>
		ProductData AddProduct(string name, decimal weight, decimal pickingValue, int order = 1, string category = null)
		{
			var product = new ProductData { Name = name, Weight = weight, PickingValue = pickingValue, Price = pickingValue * 2, Order = order, Category = category };
			Run<AddProductRequest, AddProductResponse>(new AddProductRequest { Product = product });
			// Returns the copy listed by GetProducts, not the object sent, so callers hold the
			// product as stored; Record and Total copy its ProductAuditGuid.
			return Run<GetProductsRequest, GetProductsResponse>(new GetProductsRequest()).Products.Single(p => p.Guid == product.Guid);
		}

		HouseData AddHouse(string name)
		{
			// Houses are inserted directly with a fixed area of 100 and Active set to "Y", and get
			// their own guid here since no service assigns one.
			var house = new HouseData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = name, Area = 100, Active = "Y" };
			db.Insert(house);
			return house;
		}

		[Fact]
		public void Pickers_lists_the_active_pickers_and_reactivating_one_reloads_it()
		{
			var ann = AddPicker("001", "Ann");
			var bob = AddPicker("002", "Bob");
			// Deactivated before the screen opens, so this picker should show only on the
			// deactivated list.
			Run<DeactivatePickerRequest, DeactivatePickerResponse>(new DeactivatePickerRequest { Picker = bob });
			var pickers = new TestPickersView();
			var deactivated = new TestActivatePickerView();
			// Registering the test views before navigating lets the presenter resolve these
			// instances from the container.
			Container.Current.RegisterInstance<IPickersView>(pickers);
			Container.Current.RegisterInstance<IActivatePickerView>(deactivated);

			Navigator.Go("Picking/Pickers/Start");
			Until(() => pickers.Pickers != null);
			Assert.Equal(new[] { "Ann" }, pickers.Pickers.Select(p => p.Forename));

			// Raises ReactivatePicker, which is expected to open the activate screen filled with
			// the deactivated pickers.
			pickers.Reactivate();
			Until(() => deactivated.Pickers != null);
			Assert.Equal(new[] { "Bob" }, deactivated.Pickers.Select(p => p.Forename));
			// Deactivation keeps the picker row and sets its end date, so the query still finds
			// it.
			Assert.NotNull(db.ExecuteScalar<string>("SELECT PKR_END_DATE FROM Picker WHERE PKR_GUID = ?", bob.Guid));

			// Cleared so the next Until waits for the reload that activation triggers, not the
			// list already shown.
			pickers.Pickers = null;
			deactivated.Activate(deactivated.Pickers[0]);
			Until(() => pickers.Pickers != null);
			Assert.Equal(new[] { "Ann", "Bob" }, pickers.Pickers.Select(p => p.Forename));
		}

		[Fact]
		public void An_updated_picker_is_listed_under_its_new_name_with_its_work_type()
		{
			var workType = new WorkTypeData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = "Picking", Type = WorkTypeType.Picking };
			db.Insert(workType);
			var ann = AddPicker("001", "Ann");
			// Single() also checks that only one active picker exists before it is edited.
			var listed = Run<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = true }).Pickers.Single();
			listed.Forename = "Anna";
			// WorkTypeGuid is the link the list uses to fill WorkTypeName, checked below as
			// "Picking".
			listed.WorkTypeGuid = workType.Guid;
			Run<UpdatePickerRequest, UpdatePickerResponse>(new UpdatePickerRequest { Picker = listed });
			var view = new TestPickersView();
			Container.Current.RegisterInstance<IPickersView>(view);

			Navigator.Go("Picking/Pickers/Start");

			Until(() => view.Pickers != null);
			Assert.Equal("Anna", view.Pickers.Single().Forename);
			Assert.Equal("Picking", view.Pickers.Single().WorkTypeName);
			// The edited forename is stored in the PKR_NAME column.
			Assert.Equal("Anna", db.ExecuteScalar<string>("SELECT PKR_NAME FROM Picker WHERE PKR_GUID = ?", ann.Guid));
		}

		[Theory]
		[InlineData(true, null, new[] { "Ann" })]
		[InlineData(false, true, new[] { "Bob" })]
		[InlineData(false, null, new[] { "Ann", "Bob" })]
		[InlineData(true, true, new[] { "Ann" })]
		public void Picker_filters_choose_active_deactivated_or_all(bool activeOnly, bool? deactivatedOnly, string[] expected)
		{
			AddPicker("001", "Ann");
			var bob = AddPicker("002", "Bob");
			Run<DeactivatePickerRequest, DeactivatePickerResponse>(new DeactivatePickerRequest { Picker = bob });

			var pickers = Run<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = activeOnly, DeactivatedOnly = deactivatedOnly }).Pickers;

			Assert.Equal(expected, pickers.Select(p => p.Forename));
		}

		[Fact]
		public void Products_lists_active_products_with_types_and_reactivating_one_reloads_it()
		{
			// Product types are inserted directly; the one with type Type should reach the view as
			// its only entry in Types.
			db.Insert(new ProductType { Guid = Guid.NewGuid(), FarmGuid = farm, Code = "B", Description = "Button", Type = ProductTypeType.Type });
			AddProduct("Closed cup", 0.25m, 0.10m, 1);
			var flats = AddProduct("Flats", 0.5m, 0.20m, 2);
			Run<DeactivateProductRequest, DeactivateProductResponse>(new DeactivateProductRequest { Product = flats });
			var products = new TestProductsView();
			var deactivated = new TestActivateProductView();
			Container.Current.RegisterInstance<IProductsView>(products);
			Container.Current.RegisterInstance<IActivateProductView>(deactivated);

			Navigator.Go("Picking/Products/Start");
			Until(() => products.Products != null && products.Types != null);
			Assert.Equal(new[] { "Closed cup" }, products.Products.Select(p => p.Name));
			Assert.Equal("Button", products.Types.Single().Description);

			// ReactivateProduct is an Action property the presenter assigns, so it is called like
			// a method here.
			products.ReactivateProduct();
			Until(() => deactivated.Products != null);
			// Reset before activating so the Until below waits for the reloaded product list.
			products.Products = null;
			deactivated.Activate(deactivated.Products.Single());
			Until(() => products.Products != null);
			Assert.Equal(new[] { "Closed cup", "Flats" }, products.Products.Select(p => p.Name));
		}

		[Fact]
		public void A_product_price_change_on_a_later_day_closes_the_open_audit_and_opens_another()
		{
			var product = AddProduct("Closed cup", 0.25m, 0.10m);
			// Backdates the audit the add created, so the next change falls on a later day than
			// the audit's start.
			db.Execute("UPDATE ProductAudit SET PRA_START_DATE = ? WHERE PRA_PRD_GUID = ?", DateTime.Today.AddDays(-5), product.Guid);
			product.PickingValue = 0.12m;
			// Change on a later day: the expected result is that the open audit ends yesterday
			// with the old 0.10 value and a new audit opens.
			Run<UpdateProductRequest, UpdateProductResponse>(new UpdateProductRequest { Product = product });
			product.PickingValue = 0.13m;
			// Second change on the same day: the count must stay at two, so the open audit takes
			// 0.13 instead of another audit being added.
			Run<UpdateProductRequest, UpdateProductResponse>(new UpdateProductRequest { Product = product });

			var audits = db.Query<ProductAuditData>("SELECT * FROM ProductAudit WHERE PRA_PRD_GUID = ? ORDER BY PRA_START_DATE", product.Guid);

			Assert.Equal(2, audits.Count);
			Assert.Equal(DateTime.Today.AddDays(-1), audits[0].EndDate);
			Assert.Equal(0.10m, audits[0].PickingValue);
			Assert.Null(audits[1].EndDate);
			Assert.Equal(0.13m, audits[1].PickingValue);
		}

		[Fact]
		public void Record_picking_shows_the_day_and_a_changed_quantity_is_stored_for_this_device()
		{
			// Registers this machine as a device using the identity the device info service
			// reports, so quantities entered here have a device to be stored against.
			db.Insert(new DeviceData { Guid = ServiceLocator.Current.GetInstance<IDeviceInfo>().UniqueIdentity, FarmGuid = farm, Name = "Office", CreatedDate = DateTime.Today });
			var house = AddHouse("House 1");
			// A second house makes the list hold more than one entry, so the selection below has
			// to pick by guid.
			AddHouse("House 2");
			AddPicker("001", "Ann");
			AddProduct("Closed cup", 0.25m, 0.10m);
			var view = new TestRecordPickingView();
			Container.Current.RegisterInstance<IRecordPickingView>(view);
			// Same day as the date in the route's query string, so the tuple below and the SQL
			// check refer to the day the screen opened on.
			var day = new DateTime(2026, 4, 2);

			Navigator.Go("Picking/RecordPicking/Show?date=2026-04-02");
			Until(() => view.Houses != null);
			// Selecting a house is what makes the presenter push the pickers, and selecting a
			// picker pushes the products; each Until waits for that step.
			view.SelectHouse(view.Houses.First(h => h.House.Guid == house.Guid));
			Until(() => view.Pickers != null);
			view.SelectPicker(view.Pickers.Single());
			Until(() => view.Products != null);
			var product = view.Products.Single();
			product.ThisDeviceQuantity.Quantity = 12;
			// The tuple repeats the current day, house, picker and product with the device
			// quantity just edited; this is the shape the presenter's callback takes.
			view.QuantityUpdated(Tuple.Create(day, view.Houses.First(h => h.House.Guid == house.Guid), view.Pickers.Single(), product, product.ThisDeviceQuantity));

			// Polled because the write may finish after QuantityUpdated returns.
			Until(() => db.ExecuteScalar<int>("SELECT COUNT(*) FROM PickingRecord") == 1);
			Assert.Equal(12, db.ExecuteScalar<int>("SELECT PRE_QUANTITY FROM PickingRecord WHERE PRE_HSE_GUID = ? AND PRE_DATE = ?", house.Guid, day));
			// Cleared before SelectDate so the Until waits for the reloaded house list, which
			// should now mark the house as picked.
			view.Houses = null;
			view.SelectDate(day);
			Until(() => view.Houses != null);
			Assert.True(view.Houses[0].IsPicked);
			Assert.Equal("House 1", view.Houses[0].House.Name);
		}

		/// <summary>
		/// Stores one picking record through UpdatePickingRecords, the same request the recording
		/// screens use. It takes the product's current audit guid and adds no total row.
		/// </summary>
		PickingRecord Record(HouseData house, PickerData picker, ProductData product, DateTime day, int quantity)
		{
			var record = new PickingRecord { HouseGuid = house.Guid, PickerGuid = picker.Guid, ProductGuid = product.Guid, ProductAuditGuid = product.ProductAuditGuid, Date = day, Quantity = quantity };
			Run<UpdatePickingRecordsRequest, UpdatePickingRecordsResponse>(new UpdatePickingRecordsRequest(new List<PickingRecord> { record }));
			return record;
		}

		/// <summary>
		/// Inserts a picker's daily total and one detail per product straight into the database,
		/// with weight and value summed from the details. For example, (40 cups at 0.25 weight and
		/// 0.10 value, 10 flats at 0.5 and 0.20) gives weight 10 + 5 = 15 and value 4 + 2 = 6.
		/// </summary>
		void Total(PickerData picker, DateTime day, int minutes, params (ProductData product, int quantity)[] details)
		{
			var total = new PickingTotalData { Guid = Guid.NewGuid(), FarmGuid = farm, PickerGuid = picker.Guid, Date = day, TimeInMinutes = minutes, Weight = details.Sum(d => d.product.Weight * d.quantity), Value = details.Sum(d => d.product.PickingValue * d.quantity) };
			db.Insert(total);
			foreach (var d in details)
				db.Insert(new PickingTotalDetailData { Guid = Guid.NewGuid(), PickingTotalGuid = total.Guid, ProductGuid = d.product.Guid, ProductAuditGuid = d.product.ProductAuditGuid, Quantity = d.quantity });
		}

		[Fact]
		public void The_kiosk_clocks_a_picker_on_records_picking_and_clocks_off()
		{
			var house = AddHouse("House 1");
			AddPicker("001", "Ann");
			var product = AddProduct("Closed cup", 0.25m, 0.10m);
			var view = new TestKioskView();
			Container.Current.RegisterInstance<IPickingKioskView>(view);

			Navigator.Go("Picking/PickingKiosk/Start");
			// The kiosk pushes employees, houses and products separately, so all three are awaited
			// before any of them is used.
			Until(() => view.Employees != null && view.Houses != null && view.Products != null);
			var ann = view.Employees.Single();
			// Clocking on is expected to create the picker's single Time row for today.
			view.UpdateTime(ann);
			Until(() => db.ExecuteScalar<int>("SELECT COUNT(*) FROM Time") == 1);
			view.SaveRecords(new List<PickingRecord> { new PickingRecord { HouseGuid = view.Houses.Single().Guid, PickerGuid = ann.Guid, ProductGuid = view.Products.Single().Guid, Date = DateTime.Today, Quantity = 40 } });
			// Selecting the employee makes the presenter push that picker's records, which should
			// include the 40 just saved.
			view.EmployeeSelected(ann);
			Until(() => view.Records != null);
			// The true flag finishes the day; the Until waits for the row to be marked finalised.
			view.FinishTime(ann, true);
			Until(() => db.ExecuteScalar<string>("SELECT TMS_FINALISED FROM Time") == "Y");

			Assert.Equal(40, view.Records.Single().Quantity);
			// Still one row for the picker and day, so clocking off updates the row made when
			// clocking on.
			Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Time WHERE TMS_PKR_GUID = ? AND TMS_DATE = ?", ann.Guid, DateTime.Today));
		}

		[Fact]
		public void A_kiosk_finish_without_clocking_on_records_ten_minutes()
		{
			var ann = AddPicker("001", "Ann");
			var view = new TestKioskView();
			Container.Current.RegisterInstance<IPickingKioskView>(view);

			Navigator.Go("Picking/PickingKiosk/Start");
			// Captured before FinishTime so the stored end time can be bounded from both sides.
			var before = DateTime.Now;
			view.FinishTime(ann, true);

			Until(() => db.ExecuteScalar<int>("SELECT COUNT(*) FROM Time") == 1);
			// Ends now and starts ten minutes earlier (times are stored to the second).
			var time = db.Query<TimeData>("SELECT * FROM Time").Single();
			Assert.InRange(time.EndTime.Value, before.AddSeconds(-1), DateTime.Now);
			// The gap should be exactly ten minutes, with one extra second allowed.
			Assert.InRange(time.EndTime.Value - time.StartTime.Value, TimeSpan.FromMinutes(10), TimeSpan.FromSeconds(601));
			Assert.Equal("Y", db.ExecuteScalar<string>("SELECT TMS_FINALISED FROM Time"));
		}

		[Fact]
		public void Picked_quantities_show_totals_per_picker_and_product_over_the_range()
		{
			var ann = AddPicker("001", "Ann");
			var bob = AddPicker("002", "Bob");
			var cups = AddProduct("Closed cup", 0.25m, 0.10m, 1, "Whites");
			var flats = AddProduct("Flats", 0.5m, 0.20m, 2);
			var day = new DateTime(2026, 4, 6);
			// Ann picks on the first two days and Bob on the second and third; the loaded range
			// later covers only the first two days.
			Total(ann, day, 240, (cups, 40), (flats, 10));
			Total(ann, day.AddDays(1), 240, (cups, 20));
			Total(bob, day.AddDays(1), 240, (flats, 8));
			Total(bob, day.AddDays(2), 240, (flats, 100));
			var view = new TestPickedQuantitiesView();
			Container.Current.RegisterInstance<IPickedQuantitiesView>(view);

			Navigator.Go("Picking/PickedQuantities/Show");
			// The screen opens on the latest totals day, the third day, so waiting for that Start
			// confirms the first load has finished before the range is loaded explicitly.
			Until(() => view.Start == day.AddDays(2) && view.Data != null);
			view.Data = null;
			// Load raises GetPickedQuantities for the first two days, which drops Bob's third-day
			// 100 flats.
			view.Load(day, day.AddDays(1));
			Until(() => view.Data != null);

			var annTotals = view.Data.Single(q => q.Picker.Guid == ann.Guid);
			// 40 + 20 cups over the two days give 60.
			Assert.Equal(60, annTotals.Products.Single(p => p.ProductGuid == cups.Guid).Quantity);
			Assert.Equal(10, annTotals.Products.Single(p => p.ProductGuid == flats.Guid).Quantity);
			// 60 × 0.25 + 10 × 0.5 = 15 + 5 = 20.
			Assert.Equal(60 * 0.25m + 10 * 0.5m, annTotals.TotalWeight);
			// Inside the range Bob has only 8 flats at 0.20, so his value is 1.60.
			Assert.Equal(8 * 0.20m, view.Data.Single(q => q.Picker.Guid == bob.Guid).TotalValue);
			// The uncategorised flats are listed as "No category", ahead of the cups' "Whites".
			Assert.Equal(new[] { "No category", "Whites" }, view.Categories.Select(c => c.Name));
		}

		[Fact]
		public void The_overview_shows_the_last_picked_day_and_keeps_the_chosen_view_option()
		{
			var house = AddHouse("House 1");
			var ann = AddPicker("001", "Ann");
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			var day = new DateTime(2026, 4, 6);
			Record(house, ann, cups, day, 30);
			// Two records for the same house, picker, product and day, together with a 42-cup
			// total for that day.
			Record(house, ann, cups, day, 12);
			Total(ann, day, 120, (cups, 42));
			var view = new TestOverviewView();
			Container.Current.RegisterInstance<IOverviewView>(view);

			Navigator.Go("Picking/Overview/Start");
			Until(() => view.Data != null);

			// The overview opens on the last picked day, not today.
			Assert.Equal(day, view.Date);
			// The view receives JSON: houses hold products, products hold product quantities, and
			// the first quantity of the only house is expected to be 42.
			var houseJson = Newtonsoft.Json.Linq.JObject.Parse(view.Data)["houses"][0];
			Assert.Equal("House 1", (string)houseJson["name"]);
			Assert.Equal(42, (int)houseJson["products"][0]["productquantities"][0]["quantity"]);
			view.Data = null;
			// Choosing Crates reloads the data and stores the choice, so the setting read next
			// holds "Crates".
			view.DateSelected(day, Shell.ProductViewOptions.Crates, false);
			Until(() => view.Data != null);
			Assert.Equal("Crates", Run<Shell.Service.GetSettingRequest, Shell.Service.GetSettingResponse>(new Shell.Service.GetSettingRequest("PickingOverviewViewOption")).Value);
		}

		[Fact]
		public void The_kiosk_overview_shows_each_house_and_the_whole_day_heaviest_picker_first()
		{
			var house1 = AddHouse("House 1");
			var house2 = AddHouse("House 2");
			var ann = AddPicker("001", "Ann");
			var bob = AddPicker("002", "Bob");
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			var day = new DateTime(2026, 4, 6);
			// House 1 has 10 cups from Ann and 30 from Bob; house 2 has 40 from Ann. The 50-cup
			// total only covers Ann.
			Record(house1, ann, cups, day, 10);
			Record(house1, bob, cups, day, 30);
			Record(house2, ann, cups, day, 40);
			Total(ann, day, 120, (cups, 50));
			var view = new TestOverviewKioskView();
			Container.Current.RegisterInstance<IPickingOverviewKioskView>(view);

			Navigator.Go("Picking/PickingOverviewKiosk/Start");
			// The screen first reports its date through SetDate; Load is then raised for that day.
			Until(() => view.Date == day);
			view.Load(day);
			Until(() => view.Houses != null);

			// One entry per house, then an extra "Overview" entry for the whole day.
			Assert.Equal(new[] { "House 1", "House 2", "Overview" }, view.Houses.Select(h => h.House));
			// In house 1 Bob's 30 cups beat Ann's 10, so Bob comes first.
			Assert.Equal(new[] { bob.Guid, ann.Guid }, view.Houses[0].Pickers.Select(p => p.Guid));
			// Whole day: Ann 50 × 0.25 = 12.5, Bob 30 × 0.25 = 7.5. Bob has no total row, so these
			// weights come from the records.
			Assert.Equal(new[] { 12.5m, 7.5m }, view.Houses[2].Pickers.Select(p => p.Weight));
			// Products is keyed by product guid and holds Ann's 10 + 40 cups.
			Assert.Equal(50m, view.Houses[2].Pickers[0].Products[cups.Guid]);
		}

		[Fact]
		public void The_dashboard_shows_the_latest_day_with_device_and_attendance_figures()
		{
			db.Insert(new DeviceData { Guid = ServiceLocator.Current.GetInstance<IDeviceInfo>().UniqueIdentity, FarmGuid = farm, Name = "Office", CreatedDate = DateTime.Today });
			var house = AddHouse("House 1");
			var ann = AddPicker("001", "Ann");
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			// Yesterday is the only day with data, so it is the latest day the dashboard should
			// open on.
			var day = DateTime.Today.AddDays(-1);
			Record(house, ann, cups, day, 40);
			// Attendance from 8 to 12, giving the 240 minutes checked below.
			Run<Attendance.Service.SaveTimeRequest, Attendance.Service.SaveTimeResponse>(new Attendance.Service.SaveTimeRequest(new Attendance.Data.TimeData { Picker = ann, Date = day, StartTime = day.AddHours(8), EndTime = day.AddHours(12) }, false));
			var view = new TestDashboardView();
			Container.Current.RegisterInstance<IDashboardView>(view);

			Navigator.Go("Picking/Dashboard/Start");
			Until(() => view.Data != null);

			Assert.Equal(day, view.Date);
			// The device figure is 40 cups × 0.25 = 10.
			Assert.Equal(10m, view.Data.DeviceStats.Single().Weight);
			Assert.Equal(240, view.Data.AttendanceStats.Single().TotalMinutes);
		}

		[Fact]
		public void Picking_rates_give_weight_and_value_per_hour_per_picker_and_per_house_from_records()
		{
			var house1 = AddHouse("House 1");
			var house2 = AddHouse("House 2");
			var ann = AddPicker("001", "Ann");
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			var day = new DateTime(2026, 4, 6);
			// The total gives 90 minutes and 60 cups. Records split the cups 20 to house 1 and 40
			// to house 2, and attendance puts only half an hour on house 1.
			Total(ann, day, 90, (cups, 60));
			Record(house1, ann, cups, day, 20);
			Record(house2, ann, cups, day, 40);
			Run<Attendance.Service.SaveTimeRequest, Attendance.Service.SaveTimeResponse>(new Attendance.Service.SaveTimeRequest(new Attendance.Data.TimeData { Picker = ann, Date = day, StartTime = day.AddHours(8), EndTime = day.AddHours(8.5), HouseGuid = house1.Guid }, false));
			var view = new TestPickingRateView();
			Container.Current.RegisterInstance<IPickingRateView>(view);

			Navigator.Go("Picking/PickingRate/Start");
			// SetPasswordLevel is the first push awaited; GetPickingRates is only raised after it.
			Until(() => view.Level != null);
			view.GetPickingRates(day, day, false, null);
			Until(() => view.Rates != null);
			var rate = view.Rates.Single();
			Assert.Equal(15.0, rate.Weight);
			// Without a house filter: 60 × 0.25 = 15 weight over 90 minutes gives 10 per hour, and
			// 60 × 0.10 = 6.0 value over 1.5 hours gives 4 per hour.
			Assert.Equal(10.0, rate.WeightPerHour, 6);
			Assert.Equal(4.0, rate.ValuePerHour, 6);

			view.Rates = null;
			// Filtering to house 1 leaves its 20 cups, 5 weight, over the half hour booked there:
			// again 10 per hour.
			view.GetPickingRates(day, day, false, new List<HouseData> { house1 });
			Until(() => view.Rates != null);
			Assert.Equal(5.0, view.Rates.Single().Weight);
			Assert.Equal(10.0, view.Rates.Single().WeightPerHour, 6);
		}

		[Fact]
		public void The_weekly_rate_starts_on_the_stored_day_and_shows_each_day_from_the_chosen_date()
		{
			var ann = AddPicker("001", "Ann");
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			var monday = new DateTime(2026, 4, 6);
			Total(ann, monday, 60, (cups, 40));
			Total(ann, monday.AddDays(2), 120, (cups, 80));
			// Stores Wednesday as the setting the weekly screen reads for its start day.
			Run<Shell.Service.UpdateSettingRequest, Shell.Service.UpdateSettingResponse>(new Shell.Service.UpdateSettingRequest("PickingRateDayOfWeek", "Wednesday"));
			var view = new TestPickingRateWeekView();
			Container.Current.RegisterInstance<IPickingRateWeekView>(view);

			Navigator.Go("Picking/PickingRateWeek/Start");
			Until(() => view.DayOfWeek != null);
			// The stored setting reaches the view through Show before any date is chosen.
			Assert.Equal(DayOfWeek.Wednesday, view.DayOfWeek);
			view.Select(monday);
			Until(() => view.Rates != null);

			var week = view.Rates.Single();
			// Day one is the chosen Monday, not Wednesday: 40 × 0.25 = 10 weight in 60 minutes
			// gives 10 per hour.
			Assert.Equal(10m, week.DayOne.WeightPerHour);
			// Day three is two days after the chosen date: 80 × 0.25 = 20.
			Assert.Equal(20m, week.DayThree.Weight);
			// The week total sums the minutes of both totals, 60 + 120.
			Assert.Equal(180, week.WeekTotal.Time);
		}

		[Fact]
		public void Flush_dates_of_a_cycle_are_shown_and_a_moved_start_renumbers_its_days_and_closes_the_dialog()
		{
			var house = AddHouse("House 1");
			var cycle = new HouseCycleData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = house.Guid, FillDate = new DateTime(2026, 3, 1) };
			db.Insert(cycle);
			var day = new DateTime(2026, 3, 20);
			// Four consecutive house totals in the cycle, all in flush 1.
			for (int i = 0; i < 4; i++)
				db.Insert(new HouseTotalData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = house.Guid, HouseCycleGuid = cycle.Guid, Date = day.AddDays(i), Flush = 1, Weight = 100 });
			var shell = new TestShell();
			Container.Current.RegisterInstance<IShellWindow>(shell);
			// The real view model is used here, so its FlushStarts list and Save go through the
			// presenter as on screen.
			var view = new UpdateFlushDatesViewModel();
			Container.Current.RegisterInstance<IUpdateFlushDatesView>(view);

			Navigator.Go("Picking/UpdateFlushDates/Start?cycleGuid=" + cycle.Guid);
			// Rows in flush 1 share one start, so one flush start is shown; the dialog opens as
			// the shell's modal.
			Until(() => view.FlushStarts.Count == 1);
			Assert.Same(view, shell.Modal);
			Assert.Equal(day, view.FlushStarts[0].StartDate);
			view.AddFlush();
			// Starting flush 2 on the third day should move the third and fourth days to flush 2.
			view.FlushStarts[1].StartDate = day.AddDays(2);
			view.Save();

			Until(() => db.ExecuteScalar<int>("SELECT COUNT(*) FROM HouseTotal WHERE HTL_FLUSH = 2") == 2);
			// Saving clears the shell's modal, which closes the dialog.
			Assert.Null(shell.Modal);
		}

		[Fact]
		public void A_flush_starting_after_the_last_day_adds_the_days_up_to_it_and_queues_them_for_the_server()
		{
			var house = AddHouse("House 1");
			var cycle = new HouseCycleData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = house.Guid, FillDate = new DateTime(2026, 3, 1) };
			db.Insert(cycle);
			var day = new DateTime(2026, 3, 20);
			db.Insert(new HouseTotalData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = house.Guid, HouseCycleGuid = cycle.Guid, Date = day, Flush = 1, Weight = 100 });

			// Asks for flush 2 to start two days after the only stored day, one day beyond it.
			Run<Houses.Service.UpdateFlushDateRequest, Houses.Service.UpdateFlushDateResponse>(new Houses.Service.UpdateFlushDateRequest {
				HouseCycleGuid = cycle.Guid, HouseGuid = house.Guid, FarmGuid = farm,
				FlushDates = new List<Tuple<int, DateTime>> { Tuple.Create(1, day), Tuple.Create(2, day.AddDays(2)) } });

			// The gap day is added in flush 1 and the new start day in flush 2, giving flushes 1,
			// 1, 2 by date.
			Assert.Equal(new[] { 1, 1, 2 }, db.Query<HouseTotalData>("SELECT * FROM HouseTotal ORDER BY HTL_DATE").Select(h => h.Flush));
			var sent = db.Query<SyncRouter.OutboundQueueData>("SELECT * FROM SyncOutboundQueue").Select(q => q.Content);
			// Both added rows are queued for the server as HouseTotal inserts in the outbound sync
			// queue.
			Assert.Equal(2, sent.Count(c => c.Contains("INSERT") && c.Contains("\"HouseTotal\"")));
		}

		// ---- pay ----

		WorkTypeData AddWorkType(decimal hourRate, bool paidBreaks = false, int breakMinutes = 0)
		{
			// Hourly work type with a rate per hour. When breakMinutes is above zero, a fixed
			// break of that length 120 minutes after the start is added; IsPaidBreaks decides
			// whether that break is paid.
			var workType = new WorkTypeData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = "Hourly", Type = WorkTypeType.Hour, HourRate = hourRate, IsPaidBreaks = paidBreaks };
			db.Insert(workType);
			if (breakMinutes > 0)
				db.Insert(new WorkTypeBreakData { Guid = Guid.NewGuid(), WorkTypeGuid = workType.Guid, IsFixedDuration = true, FixedDuration = breakMinutes, TimeFromStart = 120 });
			return workType;
		}

		void AddTime(PickerData picker, WorkTypeData workType, DateTime day, double fromHour, double toHour)
		{
			// Saves attendance for one day with the given start and end hours, tied to the work
			// type whose rate and breaks apply.
			var time = new Attendance.Data.TimeData { Picker = picker, WorkType = workType, Date = day, StartTime = day.AddHours(fromHour), EndTime = day.AddHours(toHour) };
			Run<Attendance.Service.SaveTimeRequest, Attendance.Service.SaveTimeResponse>(new Attendance.Service.SaveTimeRequest(time, true));
		}

		PayPeriodData AddPayPeriod(DateTime start, int referencePeriod = 1)
		{
			// Always a seven-day period from the given start, with week number 1. Generating it
			// also creates the period's pay records, which later tests read from PayRecord.
			var period = new PayPeriodData { StartDate = start, EndDate = start.AddDays(6), Year = start.Year, Week = 1, ReferencePeriod = referencePeriod };
			Run<GeneratePayPeriodRequest, GeneratePayPeriodResponse>(new GeneratePayPeriodRequest(period));
			return period;
		}

		/// <summary>
		/// The fixed Monday the pay tests build their weeks around.
		/// </summary>
		static readonly DateTime Monday = new DateTime(2026, 4, 6);

		[Theory]
		[InlineData(true, 45)]
		[InlineData(false, 40)]
		public void Pay_is_picked_quantity_at_the_product_price_plus_hours_with_paid_or_unpaid_breaks(bool paidBreaks, decimal timePay)
		{
			// Rate 10 per hour with a 30-minute break.
			var hourly = AddWorkType(10m, paidBreaks, 30);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			Total(ann, Monday, 240, (cups, 40));
			// Attendance from 8 to 12.5 is 4.5 hours. With the break paid that pays 4.5 × 10 = 45;
			// unpaid, only 4 hours count, giving 40.
			AddTime(ann, hourly, Monday, 8, 12.5);

			var record = Run<GeneratePayRecordsRequest, GeneratePayRecordsResponse>(new GeneratePayRecordsRequest(Monday, Monday.AddDays(6))).Records.Single();

			Assert.Equal(10m, record.TotalWeight);
			// The product detail is 40 cups × 0.10 = 4.00; the total weight is 40 × 0.25 = 10.
			Assert.Equal(4.00m, record.Details.Single(d => d.ProductGuid == cups.Guid).Value);
			Assert.Equal(timePay, record.Details.Single(d => d.Description.StartsWith("Hourly")).Value);
			Assert.Equal(240, record.TotalMinutes);
			Assert.Equal(4m + timePay, record.ActualPay);
			// TotalMinutes is 240 in both rows, matching the total's minutes, so value per hour
			// divides by 4 hours: (4 + 45) / 4 = 12.25 with paid breaks.
			Assert.Equal((4m + timePay) / 4, record.ValuePerHour);
		}

		[Theory]
		[InlineData(Configuration.Entities.BonusPayType.FixedValue, 7, 7)]
		[InlineData(Configuration.Entities.BonusPayType.HourlyValue, 1.5, 6)]
		[InlineData(Configuration.Entities.BonusPayType.Percentage, 10, 0.5)]
		[InlineData(Configuration.Entities.BonusPayType.ProductBonusPrice, 0, 1)]
		public void A_weekday_bonus_pays_by_its_type(Configuration.Entities.BonusPayType type, decimal value, decimal bonus)
		{
			var hourly = AddWorkType(10m);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			var cups = new ProductData { Name = "Closed cup", Weight = 0.25m, PickingValue = 0.50m, PickingBonusValue = 0.60m };
			Run<AddProductRequest, AddProductResponse>(new AddProductRequest { Product = cups });
			// Re-read so the product carries its stored guid and audit guid before Total uses it.
			cups = Run<GetProductsRequest, GetProductsResponse>(new GetProductsRequest()).Products.Single();
			Total(ann, Monday, 240, (cups, 10));
			AddTime(ann, hourly, Monday, 8, 12);
			var weekday = new Configuration.Entities.WeekDayBonus { WorkTypeGuid = hourly.Guid, Description = "Monday", DayOfWeek = DayOfWeek.Monday, Type = type, Value = value };
			Run<Configuration.Service.SaveWorkTypeBonusRequest, Configuration.Service.SaveWorkTypeBonusResponse>(new Configuration.Service.SaveWorkTypeBonusRequest(weekday));

			var record = Run<GeneratePayRecordsRequest, GeneratePayRecordsResponse>(new GeneratePayRecordsRequest(Monday, Monday)).Records.Single();

			Assert.Equal(bonus, record.BonusValue);
			Assert.Equal(5m + 40m + bonus, record.ActualPay);
		}

		[Fact]
		public void An_hourly_weekday_bonus_pays_once_for_all_its_days_and_a_date_bonus_only_for_its_date()
		{
			var hourly = AddWorkType(10m);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			AddTime(ann, hourly, Monday, 8, 12);
			// The second shift falls on the following Monday, inside the eight-day range below.
			AddTime(ann, hourly, Monday.AddDays(7), 8, 12);
			Run<Configuration.Service.SaveWorkTypeBonusRequest, Configuration.Service.SaveWorkTypeBonusResponse>(new Configuration.Service.SaveWorkTypeBonusRequest(new Configuration.Entities.WeekDayBonus { WorkTypeGuid = hourly.Guid, Description = "Monday", DayOfWeek = DayOfWeek.Monday, Type = Configuration.Entities.BonusPayType.HourlyValue, Value = 1.5m }));
			Run<Configuration.Service.SaveWorkTypeBonusRequest, Configuration.Service.SaveWorkTypeBonusResponse>(new Configuration.Service.SaveWorkTypeBonusRequest(new Configuration.Entities.DateBonus { WorkTypeGuid = hourly.Guid, Description = "Open day", Date = Monday, Type = Configuration.Entities.BonusPayType.HourlyValue, Value = 2m }));

			var record = Run<GeneratePayRecordsRequest, GeneratePayRecordsResponse>(new GeneratePayRecordsRequest(Monday, Monday.AddDays(7))).Records.Single();

			// The Monday bonus appears as one detail of 1.5 × 8 hours = 12, not as one detail per
			// Monday.
			Assert.Equal(new decimal?[] { 12m }, record.Details.Where(d => d.Description == "Monday").Select(d => d.BonusValue));
			// The date bonus counts only its own day: 2 × 4 hours = 8.
			Assert.Equal(new decimal?[] { 8m }, record.Details.Where(d => d.Description == "Open day").Select(d => d.BonusValue));
		}

		[Fact]
		public void Wages_lists_the_pay_periods_and_a_loaded_period_ends_with_its_totals_row()
		{
			var hourly = AddWorkType(10m);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			var bob = AddPicker("002", "Bob", hourly.Guid);
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			Total(ann, Monday, 240, (cups, 40));
			AddTime(bob, hourly, Monday, 8, 10);
			// Two periods; the list should show the newer one first.
			AddPayPeriod(Monday.AddDays(-7));
			AddPayPeriod(Monday);
			var view = new TestWagesView();
			Container.Current.RegisterInstance<IWagesView>(view);

			Navigator.Go("Picking/Wages/Start");
			Until(() => view.Periods != null && view.Options != null);
			Assert.Equal(new[] { Monday, Monday.AddDays(-7) }, view.Periods.Select(p => p.StartDate));
			view.Load(view.Periods[0]);
			Until(() => view.Records != null);

			// One record per picker, then a totals row whose forename is "Total".
			Assert.Equal(new[] { "Ann", "Bob", "Total" }, view.Records.Select(r => r.Forename));
			Assert.Equal(4m, view.Records[0].ActualPay);
			Assert.Equal(20m, view.Records[1].ActualPay);
			// Ann earns 40 × 0.10 = 4 with no attendance, Bob earns 2 hours × 10 = 20, and the
			// totals row holds 24.
			Assert.Equal(24m, view.Records[2].ActualPay);
		}

		[Fact]
		public void Saved_payslip_print_options_are_loaded_with_their_font_size()
		{
			// Saved before the wages screen opens, so SetOptions should receive the stored font
			// size.
			Run<Shell.Service.SavePayslipPrintOptionsRequest, Shell.Service.SavePayslipPrintOptionsResponse>(new Shell.Service.SavePayslipPrintOptionsRequest(new PayslipPrintOptions { FontSize = 18 }));
			var view = new TestWagesView();
			Container.Current.RegisterInstance<IWagesView>(view);

			Navigator.Go("Picking/Wages/Start");
			Until(() => view.Options != null);

			Assert.Equal(18, view.Options.FontSize);
		}

		[Fact]
		public void A_pay_period_starting_on_a_taken_date_is_refused()
		{
			AddPicker("001", "Ann");
			AddPayPeriod(Monday);

			// The duplicate start is reported as an exception wrapping another; the message
			// checked is on the inner one.
			var error = Assert.Throws<Exception>(() => AddPayPeriod(Monday));

			Assert.Equal("Pay Period Already Exists", error.InnerException.Message);
			// The refused period leaves no second row.
			Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM PayPeriod"));
		}

		[Fact]
		public void A_pay_record_is_edited_with_a_detail_removed_and_a_top_up()
		{
			var hourly = AddWorkType(10m);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			Total(ann, Monday, 240, (cups, 40));
			AddTime(ann, hourly, Monday, 8, 10);
			AddPayPeriod(Monday);
			// Only one pay record exists, the one generated for the single picker and period.
			var recordGuid = db.ExecuteScalar<Guid>("SELECT PPR_GUID FROM PayRecord");
			var editor = new TestPayRecordView();
			Container.Current.RegisterInstance<IPayRecordView>(editor);

			Navigator.Go("Picking/PayRecord/Edit/" + recordGuid);
			Until(() => editor.Record != null);
			Assert.Equal("Ann", editor.Picker.Forename);
			// The hourly detail is 2 hours × 10 = 20; the other detail is the 4.00 for the cups.
			var hours = editor.Record.Details.Single(d => d.Description.StartsWith("Hourly"));
			editor.Record.Details.Remove(hours);
			editor.Record.TopUp = 2m;
			// The second argument lists the details removed in the editor, so the save deletes the
			// hourly detail from the database too.
			editor.Save(editor.Record, new List<PayRecordDetailData> { hours });

			// Closed is set when the editor closes after its save finishes.
			Until(() => editor.Closed);
			Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM PayRecordDetail WHERE PPD_PPR_GUID = ?", recordGuid));
			Assert.Equal(2m, db.ExecuteScalar<decimal>("SELECT PPR_TOPUP FROM PayRecord WHERE PPR_GUID = ?", recordGuid));
		}

		[Fact]
		public void A_deleted_pay_record_leaves_the_open_wages_list_and_its_totals_row()
		{
			// Callbacks the presenters pass to the dispatcher run at once on the calling thread,
			// so the open wages view is updated before the next Until.
			Container.Current.RegisterInstance<IDispatcherFacade>(new ContextDispatcher());
			var hourly = AddWorkType(10m);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			AddPicker("002", "Bob", hourly.Guid);
			var cups = AddProduct("Closed cup", 0.25m, 0.10m);
			Total(ann, Monday, 240, (cups, 40));
			AddTime(ann, hourly, Monday, 8, 10);
			var period = AddPayPeriod(Monday);
			var view = new TestWagesView();
			Container.Current.RegisterInstance<IWagesView>(view);
			Navigator.Go("Picking/Wages/Start");
			Until(() => view.Periods != null);
			view.Load(view.Periods[0]);
			Until(() => view.Records != null);
			// Kept so the wait below can tell when the totals row has been replaced by a
			// recalculated one.
			var total = view.Records.Last();
			var editor = new TestPayRecordView();
			Container.Current.RegisterInstance<IPayRecordView>(editor);

			Navigator.Go("Picking/PayRecord/Edit/" + view.Records[0].Guid);
			Until(() => editor.Record != null);
			editor.Delete(editor.Record);

			Until(() => editor.Closed && !view.Records.Contains(total));
			Assert.Equal(new[] { "Bob", "Total" }, view.Records.Select(r => r.Forename));
			// Bob has no picking and no attendance, so the recalculated total is 0.
			Assert.Equal(0m, view.Records.Last().ActualPay);
			// Loading the period again shows the record is gone from storage too.
			Assert.Equal(new[] { "Bob" }, Run<LoadPayPeriodRequest, LoadPayPeriodResponse>(new LoadPayPeriodRequest(period)).Records.Select(r => r.Forename));
		}

		[Fact]
		public void Bonus_days_are_set_per_picker_and_pay_the_product_bonus_price()
		{
			var ann = AddPicker("001", "Ann");
			var cups = new ProductData { Name = "Closed cup", Weight = 0.25m, PickingValue = 0.50m, PickingBonusValue = 0.60m };
			Run<AddProductRequest, AddProductResponse>(new AddProductRequest { Product = cups });
			cups = Run<GetProductsRequest, GetProductsResponse>(new GetProductsRequest()).Products.Single();
			// 10 cups at 0.50, with a bonus price of 0.60.
			Total(ann, Monday, 240, (cups, 10));
			var view = new TestBonusView();
			Container.Current.RegisterInstance<IBonusView>(view);

			Navigator.Go("Picking/Bonus/Start");
			// Dates raises ShowDates for the day, which should list the picker with IsBonus false.
			view.Dates(Monday, Monday);
			Until(() => view.Bonuses != null);
			var bonus = view.Bonuses.Single();
			Assert.False(bonus.IsBonus);
			bonus.IsBonus = true;
			// Setting the bonus from Monday to Tuesday stores one PickingBonus row per day, two in
			// all.
			view.Update(bonus, Monday, Monday.AddDays(1));
			Until(() => db.ExecuteScalar<int>("SELECT COUNT(*) FROM PickingBonus") == 2);
			view.Bonuses = null;
			view.Dates(Monday, Monday);
			Until(() => view.Bonuses != null);

			Assert.True(view.Bonuses.Single().IsBonus);
			var record = Run<GeneratePayRecordsRequest, GeneratePayRecordsResponse>(new GeneratePayRecordsRequest(Monday, Monday)).Records.Single();
			// On the bonus day the 10 cups earn the 0.10 difference each, 1.00, shown as a detail
			// noting it was applied above.
			Assert.Equal(1.00m, record.BonusValue);
			Assert.Contains(record.Details, d => d.Description == "Quality Bonus (applied above)");
		}

		[Fact]
		public void Bank_holiday_pay_is_the_daily_rate_over_the_reference_weeks_and_is_added_as_statutory_pay()
		{
			var hourly = AddWorkType(10m);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			// In the first week: 4 hours on Monday and 2 on Tuesday, paid 40 and 20. The current
			// Monday's shift has no pay period of its own.
			AddTime(ann, hourly, Monday.AddDays(-7), 8, 12);
			AddTime(ann, hourly, Monday.AddDays(-6), 8, 10);
			AddTime(ann, hourly, Monday, 8, 12);
			AddPayPeriod(Monday.AddDays(-7));
			var current = AddPayPeriod(Monday.AddDays(7));

			// Over both weeks the rate comes out as 2 days and (40 + 20) / 2 = 30. The current
			// Monday's shift, which has no pay period, is not counted.
			var rate = Run<CalculateDailyRateRequest, CalculateDailyRateResponse>(new CalculateDailyRateRequest(Monday.AddDays(-7), Monday.AddDays(6))).Rates[ann.Guid];
			Assert.Equal(2, rate.Days);
			Assert.Equal(30m, rate.DailyRate);

			// The current period's record has no pay yet, so null pay values are treated as 0
			// before adding the holiday.
			var record = Run<LoadPayPeriodRequest, LoadPayPeriodResponse>(new LoadPayPeriodRequest(current)).Records.Single();
			record.Details.Add(new PayRecordDetailData { Description = "Bank Holiday", StatutoryValue = rate.DailyRate, TotalValue = rate.DailyRate });
			record.StatutoryValue = (record.StatutoryValue ?? 0m) + rate.DailyRate;
			record.ActualPay = (record.ActualPay ?? 0m) + rate.DailyRate;
			// UpdatePayRecordRequest takes the records to save; the test passes null as its second
			// argument.
			Run<UpdatePayRecordRequest, UpdatePayRecordResponse>(new UpdatePayRecordRequest(new List<PayRecordData> { record }, null, notify: true));

			var saved = Run<LoadPayRecordRequest, LoadPayRecordResponse>(new LoadPayRecordRequest(record.Guid)).Record;
			Assert.Equal(30m, saved.ActualPay);
			Assert.Equal(30m, saved.Details.Single(d => d.Description == "Bank Holiday").StatutoryValue);
			// The current period shows a total value of 0, so the added holiday pay does not count
			// toward a later daily rate.
			Assert.Equal(0m, Run<CalculateDailyRateRequest, CalculateDailyRateResponse>(new CalculateDailyRateRequest(Monday.AddDays(7), Monday.AddDays(13))).Rates[ann.Guid].TotalValue);
		}

		/// <summary>
		/// Two one-week periods in reference period 3: 4 hours (240 minutes, pay 40) in the first
		/// week and 2 hours (120 minutes, pay 20) in the second.
		/// </summary>
		void TwoPayPeriods()
		{
			var hourly = AddWorkType(10m);
			var ann = AddPicker("001", "Ann", hourly.Guid);
			AddTime(ann, hourly, Monday.AddDays(-7), 8, 12);
			AddTime(ann, hourly, Monday, 8, 10);
			AddPayPeriod(Monday.AddDays(-7), 3);
			AddPayPeriod(Monday, 3);
		}

		[Fact]
		public void The_pay_period_report_shows_the_chosen_period_records()
		{
			TwoPayPeriods();
			var view = new TestWagesReportsView();
			Container.Current.RegisterInstance<IWagesReportsView>(view);

			Navigator.Go("Picking/WagesReports/ShowPayPeriodSummary");
			Until(() => view.PayPeriods != null);
			view.PayPeriodSelected(view.PayPeriods.First(p => p.StartDate == Monday));
			Until(() => view.Records != null);

			// Only the second period's 20 is shown, and the summary is printed without details.
			Assert.Equal(20m, view.Records.Single().ActualPay);
			Assert.False(view.Details);
		}

		[Fact]
		public void The_reference_period_timesheets_sum_each_picker_over_its_pay_periods_with_the_report_text()
		{
			TwoPayPeriods();
			// The report text setting should be passed to the view with the timesheets.
			Run<Shell.Service.UpdateSettingRequest, Shell.Service.UpdateSettingResponse>(new Shell.Service.UpdateSettingRequest("ReferencePeriodReportText", "Signed"));
			var view = new TestWagesReportsView();
			Container.Current.RegisterInstance<IWagesReportsView>(view);

			Navigator.Go("Picking/WagesReports/ShowReferencePeriodTimesheets");
			Until(() => view.ReferencePeriods != null);
			// Both periods share reference period 3, so one reference period of two weeks is
			// listed.
			Assert.Equal(2, view.ReferencePeriods.Single().WeekCount);
			view.ReferencePeriodSelected(3);
			Until(() => view.Overview != null);

			var overview = view.Overview.Single();
			// 240 + 120 minutes over the two pay periods, one record from each.
			Assert.Equal(360, overview.Minutes);
			Assert.Equal(2, overview.Records.Count);
			Assert.True(view.Details);
			Assert.Equal("Signed", view.Text);
		}

		[Fact]
		public void Reference_period_reports_list_the_reference_periods()
		{
			AddPicker("001", "Ann");
			AddPayPeriod(Monday.AddDays(-7), 4);
			// Reference periods 4 and 5, which should be listed newest first.
			AddPayPeriod(Monday, 5);
			var view = new TestReferencePeriodReportsView();
			Container.Current.RegisterInstance<IReferencePeriodReportsView>(view);

			Navigator.Go("Picking/ReferencePeriodReports/ShowTimesheets");

			Until(() => view.ReferencePeriods != null);
			Assert.Equal(new[] { 5, 4 }, view.ReferencePeriods.Select(r => r.Id));
			Assert.True(view.Details);
		}

		[Fact]
		public void A_payslip_is_emailed_through_the_farm_server()
		{
			// A test server for the same farm; the mobile server client is pointed at it and given
			// its login before the email service is used.
			using (var server = new TestServer("grower", "secret", farm))
			{
				var mobileServer = ServiceLocator.Current.GetInstance<Client.IMobileServer>();
				mobileServer.SetServerName(new Client.MobileServerName(server.Name));
				mobileServer.SetCredentials("grower", "secret");
				var payslip = System.IO.Path.Combine(TestApp.Folder, "Payslip_001.pdf");
				// The attachment must exist on disk, so a small PDF-like file is written into the
				// test app's folder first.
				System.IO.File.WriteAllText(payslip, "%PDF-1.4 payslip");

				// Result blocks until the send completes; on failure the assertion shows the
				// failure message.
				var result = ServiceLocator.Current.GetInstance<Client.IEmailService>().SendEmailAsync(new Client.EmailRequest { To = "ann@example.com", Subject = "Payslip", Body = "Your payslip", AttachmentFilePath = payslip }).Result;

				Assert.True(result.Success, result.FailedResponseMessage);
				// The server writes the mail as files under its data folder, searched at any depth
				// for one naming the recipient.
				var mail = System.IO.Directory.GetFiles(System.IO.Path.Combine(server.DataFolder, "mail"), "*", System.IO.SearchOption.AllDirectories);
				Assert.Contains(mail, f => System.IO.File.ReadAllText(f).Contains("ann@example.com"));
			}
		}

		// ---- test views ----

		public class TestPickersView : TestView, IPickersView
		{
			/// <summary>
			/// Set by the presenter through ShowPickers; the work types passed with it are ignored.
			/// </summary>
			public List<PickerData> Pickers;

			public void ShowPickers(List<PickerData> pickers, List<WorkTypeData> worktypes) => Pickers = pickers;

			public event Action ReactivatePicker;
			public bool ShowPrintBarcodes { get; set; }

			/// <summary>
			/// Raises the event directly, so it needs the presenter to have subscribed, which
			/// happens on navigation.
			/// </summary>
			public void Reactivate() => ReactivatePicker();
		}

		/// <summary>
		/// Activation screen: Show stores the deactivated pickers and Activate raises
		/// ActivatePicker for the chosen one.
		/// </summary>
		public class TestActivatePickerView : TestView, IActivatePickerView
		{
			public List<PickerData> Pickers;

			public void Show(List<PickerData> pickers) => Pickers = pickers;

			public event Action<PickerData> ActivatePicker;

			public void Activate(PickerData picker) => ActivatePicker(picker);
		}

		/// <summary>
		/// Products screen: the types and products pushed by the presenter are kept; system
		/// products are ignored.
		/// </summary>
		public class TestProductsView : TestView, IProductsView
		{
			public List<ProductType> Types;
			public List<ProductData> Products;

			public void SetupTypes(List<ProductType> types) => Types = types;
			public void SetupSystemProducts(List<ProductType> systemProducts) { }
			public void ShowProducts(List<ProductData> products) => Products = products;
			public Action ReactivateProduct { get; set; }
		}

		/// <summary>
		/// Shows deactivated products and raises ActivateProduct for the one passed to Activate.
		/// </summary>
		public class TestActivateProductView : TestView, IActivateProductView
		{
			public List<ProductData> Products;

			public void Show(List<ProductData> pickers) => Products = pickers;

			public event Action<ProductData> ActivateProduct;

			public void Activate(ProductData product) => ActivateProduct(product);
		}

		/// <summary>
		/// Record picking screen. The first Show stores the four callbacks the presenter supplies,
		/// which tests call to select a date, house or picker and to report a changed quantity. The
		/// other Show overloads store each list as it is pushed.
		/// </summary>
		public class TestRecordPickingView : TestView, IRecordPickingView
		{
			public Action<DateTime> SelectDate;
			public Action<PickedHouse> SelectHouse;
			public Action<PickedPicker> SelectPicker;
			public Action<Tuple<DateTime, PickedHouse, PickedPicker, PickedProduct, PickedDeviceProduct>> QuantityUpdated;
			public List<PickedHouse> Houses;
			public List<PickedPicker> Pickers;
			public List<PickedProduct> Products;

			public void Show(DateTime date, Action<DateTime> selectedDate, Action<PickedHouse> selectHouse, Action<PickedPicker> selectPicker, Action<Tuple<DateTime, PickedHouse, PickedPicker, PickedProduct, PickedDeviceProduct>> quantityUpdated)
			{
				SelectDate = selectedDate;
				SelectHouse = selectHouse;
				SelectPicker = selectPicker;
				QuantityUpdated = quantityUpdated;
			}

			public void Show(List<PickedHouse> houses) => Houses = houses;
			public void Show(List<PickedPicker> pickers) => Pickers = pickers;
			public void Show(List<PickedProduct> products) => Products = products;
			public void SetRecordMode() { }
		}

		/// <summary>
		/// Kiosk: lists are stored as they are pushed, and the presenter fills the Action
		/// properties that tests call to clock on, save records, select an employee and finish.
		/// </summary>
		public class TestKioskView : TestView, IPickingKioskView
		{
			public List<PickerData> Employees;
			public List<HouseData> Houses;
			public List<ProductData> Products;
			public List<PickingRecord> Records;

			public void ShowEmployees(List<PickerData> employees) => Employees = employees;
			public void ShowHouses(List<HouseData> houses) => Houses = houses;
			public void ShowProducts(List<ProductData> products) => Products = products;
			public Action<PickerData> EmployeeSelected { get; set; }
			public Action<List<PickingRecord>> SaveRecords { get; set; }
			public Action<PickerData> UpdateTime { get; set; }
			public Action<PickerData, bool> FinishTime { get; set; }
			public void ShowRecords(List<PickingRecord> records) => Records = records;
		}

		/// <summary>
		/// Show stores the quantities and categories but not the product list. SetDates keeps only
		/// the start date, which tests use to detect the first load.
		/// </summary>
		public class TestPickedQuantitiesView : TestView, IPickedQuantitiesView
		{
			public List<Picking.Entities.PickedQuantity> Data;
			public List<ProductData> Categories;
			public DateTime Start;

			public event Action<DateTime, DateTime> GetPickedQuantities;

			public void Show(List<Picking.Entities.PickedQuantity> data, List<ProductData> products, List<ProductData> categories)
			{
				Categories = categories;
				Data = data;
			}

			public void SetDates(DateTime start, DateTime end) => Start = start;

			/// <summary>
			/// Raises GetPickedQuantities, so it only works after the presenter has subscribed.
			/// </summary>
			public void Load(DateTime start, DateTime end) => GetPickedQuantities(start, end);
		}

		/// <summary>
		/// Overview screen: keeps the JSON pushed by Show and the date from SetDate. DateSelected
		/// is filled by the presenter and called by tests to change the date or view option.
		/// </summary>
		public class TestOverviewView : TestView, IOverviewView
		{
			public string Data;
			public DateTime Date;

			public void Display() { }
			public void SetDate(DateTime date, Shell.ProductViewOption option, bool showValue) => Date = date;
			public bool CanShowValue { get; set; }
			public void Show(string data) => Data = data;
			public Action<DateTime, Shell.ProductViewOption, bool> DateSelected { get; set; }
		}

		/// <summary>
		/// Kiosk overview: SetDate is pushed first, then the presenter fills Load, which tests call
		/// to get the houses.
		/// </summary>
		public class TestOverviewKioskView : TestView, IPickingOverviewKioskView
		{
			public List<PickingOverviewKioskHouse> Houses;
			public DateTime Date;

			public Action<DateTime> Load { get; set; }
			public void SetDate(DateTime date) => Date = date;
			public void Show(List<PickingOverviewKioskHouse> houses) => Houses = houses;
		}

		/// <summary>
		/// Dashboard: keeps the data and date that are pushed; cycle performance figures are
		/// ignored.
		/// </summary>
		public class TestDashboardView : TestView, IDashboardView
		{
			public DashboardData Data;
			public DateTime Date;

			public void Display() { }
			public void Display(DashboardData data) => Data = data;
			public void SetDate(DateTime date) => Date = date;
			public Action<DateTime> DateSelected { get; set; }
			public void SetCyclePerformanceData(List<Houses.Service.FlushPerformace> flushes, Houses.Service.FlushPerformace total) { }
		}

		/// <summary>
		/// Picking rate screen: SetPasswordLevel is the first push tests wait on; GetPickingRates
		/// is filled by the presenter and called to load rates.
		/// </summary>
		public class TestPickingRateView : TestView, IPickingRateView
		{
			public List<PickingRate> Rates;
			public string Level;

			public Action<DateTime, DateTime, bool, List<HouseData>> GetPickingRates { get; set; }
			public void Show(List<PickingRate> data) => Rates = data;
			public void Show(List<HouseData> houses) { }
			public void SetPasswordLevel(string level) => Level = level;
			public void SetShowTimeByDefault(string val) { }
		}

		/// <summary>
		/// Weekly rate screen: Show receives the stored start day, and Select raises DateSelected
		/// for the chosen date.
		/// </summary>
		public class TestPickingRateWeekView : TestView, IPickingRateWeekView
		{
			public List<PickingRateWeek> Rates;
			public DayOfWeek? DayOfWeek;

			public void Show(DayOfWeek dow) => DayOfWeek = dow;
			public event Action<DateTime> DateSelected;
			public void Display(List<PickingRateWeek> pickingRates) => Rates = pickingRates;
			public event Action<DayOfWeek> DayOfWeekChanged;

			public void Select(DateTime date) => DateSelected(date);
		}

		/// <summary>
		/// Dispatcher that calls the delegate synchronously on the current thread after installing
		/// a plain SynchronizationContext, instead of queueing it on a UI thread.
		/// </summary>
		public class ContextDispatcher : IDispatcherFacade
		{
			public void BeginInvoke(Delegate method, object arg)
			{
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
				method.DynamicInvoke(arg);
			}

			public void BeginInvoke(Delegate method)
			{
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
				method.DynamicInvoke();
			}
		}

		/// <summary>
		/// Wages screen: periods, records and print options are stored as they are pushed; Load
		/// raises LoadPayPeriod.
		/// </summary>
		public class TestWagesView : TestView, IWagesView
		{
			public List<PayPeriodData> Periods;
			public List<PayRecordData> Records;
			public PayslipPrintOptions Options;

			public void Display() { }
			public void Show(PayPeriodData period) { }
			public void Show(List<PayPeriodData> payPeriods) => Periods = payPeriods;
			/// <summary>
			/// Copies the list, so a record list the test holds is a snapshot and a later push
			/// replaces it rather than changing it.
			/// </summary>
			public void Show(List<PayRecordData> records) => Records = new List<PayRecordData>(records);
			public event Action<DateTime, DateTime> LoadDateRange;
			public event Action<PayPeriodData> LoadPayPeriod;
			public event Action<PayPeriodData> PayPeriodCreated;
			public void SetOptions(PayslipPrintOptions payslipPrintOptions) => Options = payslipPrintOptions;
			public void SetAllowShowTime(string val) { }
			public void SetPayPeriodDuration(string val) { }
			public void SetPayPeriodStrictMode(bool strictMode) { }
			public void SetConfigurationSettings(global::FarmManager.Standard.Configuration.Entities.Setting setting) { }

			public void Load(PayPeriodData period) => LoadPayPeriod(period);
		}

		/// <summary>
		/// Pay record editor: Display stores the record and picker. The presenter fills Save and
		/// Delete, which tests call; Closed comes from TestView.
		/// </summary>
		public class TestPayRecordView : TestView, IPayRecordView
		{
			public PayRecordData Record;
			public PickerData Picker;

			public Action<PayRecordData, List<PayRecordDetailData>> Save { get; set; }
			public Action<PayRecordData> Delete { get; set; }

			public void Display(PayRecordData record, PickerData picker, List<ProductData> products, WorkTypeData workType)
			{
				Picker = picker;
				Record = record;
			}
		}

		/// <summary>
		/// Bonus screen: Dates raises ShowDates and Update raises UpdateBonus; Show stores the
		/// listed bonuses.
		/// </summary>
		public class TestBonusView : TestView, IBonusView
		{
			public List<PickerBonus> Bonuses;

			public void Display() { }
			public event Action<DateTime, DateTime> ShowDates;
			public event Action<PickerBonus, DateTime, DateTime> UpdateBonus;
			public void Show(List<PickerBonus> bonus) => Bonuses = bonus;

			public void Dates(DateTime from, DateTime to) => ShowDates(from, to);
			public void Update(PickerBonus bonus, DateTime from, DateTime to) => UpdateBonus(bonus, from, to);
		}

		/// <summary>
		/// Wages reports: the reference period and pay period lists are kept separately. The detail
		/// overloads store the rows with the print-details flag and extra text. Tests call the
		/// presenter-filled selection actions.
		/// </summary>
		public class TestWagesReportsView : TestView, IWagesReportsView
		{
			public List<ReferencePeriod> ReferencePeriods;
			public List<PayPeriodData> PayPeriods;
			public List<ReferencePeriodPickerOverview> Overview;
			public List<PayRecordData> Records;
			public bool Details;
			public string Text;

			public Action<int> ReferencePeriodSelected { get; set; }
			public Action<PayPeriodData> PayPeriodSelected { get; set; }
			public void Show(List<ReferencePeriod> referencePeriods) => ReferencePeriods = referencePeriods;
			public void Show(List<PayPeriodData> payPeriods) => PayPeriods = payPeriods;

			public void Show(List<ReferencePeriodPickerOverview> details, bool printDetails, string additionalText)
			{
				(Details, Text) = (printDetails, additionalText);
				Overview = details;
			}

			public void Show(List<PayRecordData> referencePeriods, bool printDetails, string additionalText)
			{
				(Details, Text) = (printDetails, additionalText);
				Records = referencePeriods;
			}
		}

		/// <summary>
		/// Reference period reports: stores the listed periods and the details flag; per-picker
		/// details are ignored.
		/// </summary>
		public class TestReferencePeriodReportsView : TestView, IReferencePeriodReportsView
		{
			public List<ReferencePeriod> ReferencePeriods;
			public bool Details;

			public Action<int> ReferencePeriodSelected { get; set; }

			public void Show(List<ReferencePeriod> referencePeriods, bool details)
			{
				Details = details;
				ReferencePeriods = referencePeriods;
			}

			public void Show(List<PayPeriodPicker> details) { }
		}
	}
}
