using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.UI;
using Xunit;
using PickingRecord = ValreTra.FarmManager.Picking.Data.PickedQuantity;

namespace ValreTra.FarmManager.Tests
{
	public class PickingTests : IDisposable
	{
		readonly IDatabase db;
		readonly Guid farm;

		public PickingTests()
		{
			var modules = new ModuleLoader().Load();
			IModule M(string name) => modules.First(m => m.GetType().Name == name);
			db = TestApp.StartWithDatabase(M("ShellModule"), M("PickingModule"), M("ConfigurationModule"), M("HousesModule"), M("AttendanceModule"));
			ServiceLocator.Current.GetInstance<Client.IMobileServer>().SetServerName(new Client.MobileServerName("127.0.0.1:9"));
			new RegisterSyncStep().Initialize();
			farm = ServiceLocator.Current.GetInstance<IUserService>().User.FarmGuid;
		}

		public void Dispose() => db.Dispose();

		internal static TResponse Run<TRequest, TResponse>(TRequest request) where TRequest : Request where TResponse : Response
		{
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
			if (error != null)
				throw new Exception(typeof(TRequest).Name + " failed", error);
			return response;
		}

		internal static void Until(Func<bool> condition)
		{
			var end = DateTime.Now.AddSeconds(20);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "the view was not given what the test waits for");
				Thread.Sleep(10);
			}
		}

		PickerData AddPicker(string sticker, string name, Guid? workType = null)
		{
			var picker = new PickerData { Sticker = sticker, Forename = name, Surname = "Test", WorkTypeGuid = workType };
			Run<AddPickerRequest, AddPickerResponse>(new AddPickerRequest { Picker = picker });
			return picker;
		}

		ProductData AddProduct(string name, decimal weight, decimal pickingValue, int order = 1, string category = null)
		{
			var product = new ProductData { Name = name, Weight = weight, PickingValue = pickingValue, Price = pickingValue * 2, Order = order, Category = category };
			Run<AddProductRequest, AddProductResponse>(new AddProductRequest { Product = product });
			return product;
		}

		HouseData AddHouse(string name)
		{
			var house = new HouseData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = name, Area = 100, Active = "Y" };
			db.Insert(house);
			return house;
		}

		[Fact]
		public void Pickers_lists_the_active_pickers_and_reactivating_one_reloads_it()
		{
			var ann = AddPicker("001", "Ann");
			var bob = AddPicker("002", "Bob");
			Run<DeactivatePickerRequest, DeactivatePickerResponse>(new DeactivatePickerRequest { Picker = bob });
			var pickers = new TestPickersView();
			var deactivated = new TestActivatePickerView();
			Container.Current.RegisterInstance<IPickersView>(pickers);
			Container.Current.RegisterInstance<IActivatePickerView>(deactivated);

			Navigator.Go("Picking/Pickers/Start");
			Until(() => pickers.Pickers != null);
			Assert.Equal(new[] { "Ann" }, pickers.Pickers.Select(p => p.Forename));

			pickers.Reactivate();
			Until(() => deactivated.Pickers != null);
			Assert.Equal(new[] { "Bob" }, deactivated.Pickers.Select(p => p.Forename));
			Assert.NotNull(db.ExecuteScalar<string>("SELECT PKR_END_DATE FROM Picker WHERE PKR_GUID = ?", bob.Guid));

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
			var listed = Run<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = true }).Pickers.Single();
			listed.Forename = "Anna";
			listed.WorkTypeGuid = workType.Guid;
			Run<UpdatePickerRequest, UpdatePickerResponse>(new UpdatePickerRequest { Picker = listed });
			var view = new TestPickersView();
			Container.Current.RegisterInstance<IPickersView>(view);

			Navigator.Go("Picking/Pickers/Start");

			Until(() => view.Pickers != null);
			Assert.Equal("Anna", view.Pickers.Single().Forename);
			Assert.Equal("Picking", view.Pickers.Single().WorkTypeName);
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

			products.ReactivateProduct();
			Until(() => deactivated.Products != null);
			products.Products = null;
			deactivated.Activate(deactivated.Products.Single());
			Until(() => products.Products != null);
			Assert.Equal(new[] { "Closed cup", "Flats" }, products.Products.Select(p => p.Name));
		}

		[Fact]
		public void A_product_price_change_on_a_later_day_closes_the_open_audit_and_opens_another()
		{
			var product = AddProduct("Closed cup", 0.25m, 0.10m);
			db.Execute("UPDATE ProductAudit SET PRA_START_DATE = ? WHERE PRA_PRD_GUID = ?", DateTime.Today.AddDays(-5), product.Guid);
			product.PickingValue = 0.12m;
			Run<UpdateProductRequest, UpdateProductResponse>(new UpdateProductRequest { Product = product });
			product.PickingValue = 0.13m;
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
			db.Insert(new DeviceData { Guid = ServiceLocator.Current.GetInstance<IDeviceInfo>().UniqueIdentity, FarmGuid = farm, Name = "Office", CreatedDate = DateTime.Today });
			var house = AddHouse("House 1");
			AddHouse("House 2");
			AddPicker("001", "Ann");
			AddProduct("Closed cup", 0.25m, 0.10m);
			var view = new TestRecordPickingView();
			Container.Current.RegisterInstance<IRecordPickingView>(view);
			var day = new DateTime(2026, 4, 2);

			Navigator.Go("Picking/RecordPicking/Show?date=2026-04-02");
			Until(() => view.Houses != null);
			view.SelectHouse(view.Houses.First(h => h.House.Guid == house.Guid));
			Until(() => view.Pickers != null);
			view.SelectPicker(view.Pickers.Single());
			Until(() => view.Products != null);
			var product = view.Products.Single();
			product.ThisDeviceQuantity.Quantity = 12;
			view.QuantityUpdated(Tuple.Create(day, view.Houses.First(h => h.House.Guid == house.Guid), view.Pickers.Single(), product, product.ThisDeviceQuantity));

			Until(() => db.ExecuteScalar<int>("SELECT COUNT(*) FROM PickingRecord") == 1);
			Assert.Equal(12, db.ExecuteScalar<int>("SELECT PRE_QUANTITY FROM PickingRecord WHERE PRE_HSE_GUID = ? AND PRE_DATE = ?", house.Guid, day));
			view.Houses = null;
			view.SelectDate(day);
			Until(() => view.Houses != null);
			Assert.True(view.Houses[0].IsPicked);
			Assert.Equal("House 1", view.Houses[0].House.Name);
		}

		// ---- test views ----

		public class TestPickersView : TestView, IPickersView
		{
			public List<PickerData> Pickers;

			public void ShowPickers(List<PickerData> pickers, List<WorkTypeData> worktypes) => Pickers = pickers;

			public event Action ReactivatePicker;
			public bool ShowPrintBarcodes { get; set; }

			public void Reactivate() => ReactivatePicker();
		}

		public class TestActivatePickerView : TestView, IActivatePickerView
		{
			public List<PickerData> Pickers;

			public void Show(List<PickerData> pickers) => Pickers = pickers;

			public event Action<PickerData> ActivatePicker;

			public void Activate(PickerData picker) => ActivatePicker(picker);
		}

		public class TestProductsView : TestView, IProductsView
		{
			public List<ProductType> Types;
			public List<ProductData> Products;

			public void SetupTypes(List<ProductType> types) => Types = types;
			public void SetupSystemProducts(List<ProductType> systemProducts) { }
			public void ShowProducts(List<ProductData> products) => Products = products;
			public Action ReactivateProduct { get; set; }
		}

		public class TestActivateProductView : TestView, IActivateProductView
		{
			public List<ProductData> Products;

			public void Show(List<ProductData> pickers) => Products = pickers;

			public event Action<ProductData> ActivateProduct;

			public void Activate(ProductData product) => ActivateProduct(product);
		}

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
	}
}
