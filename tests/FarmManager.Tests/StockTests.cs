/*
 * Exercises the stock screens end to end. Each test starts every module over a fresh database and
 * seeds products, contacts and stock transactions by sending requests through Run. It then opens a
 * screen by route with a recording test view and calls the actions set on that view. The test
 * views keep what they are shown and call the base Show, so the tests' WaitShown calls line up
 * with each show. Assertions read the recorded view data, further load requests or the database
 * itself. Settle orders checks after earlier requests, because the queue handles one request at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;
using Xunit;
using static ValreTra.FarmManager.Tests.TestApp;

namespace ValreTra.FarmManager.Tests
{
	/// <summary>
	/// Each test gets its own database from the constructor. Dispose settles first, so requests a
	/// screen has sent are handled before that database is disposed.
	/// </summary>
	public class StockTests : IDisposable
	{
		readonly IDatabase db;

		public StockTests()
		{
			db = StartWithAllModules();
			// Screens report progress through IHud, so the no-op TestHud is registered in its
			// place for the tests.
			Container.Current.RegisterInstance<IHud>(new TestHud());
			// The contacts test expects a new contact, saved with no currency of its own, to be
			// listed with this currency.
			FarmConfiguration.Currency = "GBP";
		}

		public void Dispose()
		{
			Settle();
			db.Dispose();
		}

		/// <summary>
		/// Adds a product in the Fruit category and reads it back from the product list by name, so
		/// the returned copy is the stored one with its Guid. Names must be unique within a test,
		/// or Single throws.
		/// </summary>
		public static ProductData AddProduct(string name, decimal weight, decimal price = 0)
		{
			Run<AddProductRequest, AddProductResponse>(new AddProductRequest { Product = new ProductData { Name = name, Weight = weight, Price = price, Category = "Fruit" } });
			return Run<GetProductsRequest, GetProductsResponse>(new GetProductsRequest()).Products.Single(p => p.Name == name);
		}

		/// <summary>
		/// Adds an active customer whose reference is its name and whose system code is its
		/// upper-cased name. It can carry one product price, with grade 2 at half that (price 2
		/// gives 1; a null price stays null). The contact is returned reloaded, so its Products
		/// list holds the stored contact products that AddTransaction looks up.
		/// </summary>
		public static ContactData AddContact(string name, ProductData product = null, decimal? price = null)
		{
			var contact = new ContactData { Name = name, Reference = name, Active = true, IsCustomer = true, SystemCode = name.ToUpper() };
			if (product != null)
				contact.Products.Add(new ContactProductData { ProductGuid = product.Guid, Value = price, Grade2Value = price / 2, Active = true });
			Run<AddContactRequest, AddContactResponse>(new AddContactRequest(contact));
			return Run<LoadContactRequest, LoadContactResponse>(new LoadContactRequest(contact.Guid)).Contact;
		}

		/// <summary>
		/// Builds a one-line transaction priced from the contact's product, as the despatch screen does,
		/// and saves it through the given screen action or the add request. Requests run one at a time
		/// on the LOCAL queue, so a later Run sees what an action sent before it.
		/// </summary>
		public static StockTransactionData AddTransaction(ContactData contact, ProductData product, int quantity, DateTime date,
			StockTransactionDirection direction = StockTransactionDirection.Out, StockTransactionStatus status = StockTransactionStatus.Pending,
			string reference = null, Action<StockTransactionData> save = null)
		{
			// When the contact has no price for the product, the line has no contact product and a
			// unit value of 0.
			var contactProduct = contact.Products.FirstOrDefault(p => p.ProductGuid == product.Guid);
			var detail = new StockTransactionDetailData
			{
				ProductGuid = product.Guid, ContactProductGuid = contactProduct?.Guid, Quantity = quantity,
				UnitWeight = product.Weight, UnitValue = contactProduct?.Value ?? 0, Pallet = "1"
			};
			// The header weight is taken from its single line before saving.
			var transaction = new StockTransactionData
			{
				ContactGuid = contact.Guid, Date = date, Direction = direction, Status = status, Currency = contact.Currency,
				Reference = reference, Weight = detail.Weight
			};
			transaction.Details.Add(detail);
			if (save != null)
			{
				// Settle follows the action, so the save it sent is handled before the transaction
				// is returned.
				save(transaction);
				Settle();
			}
			else
				Run<AddStockTransactionRequest, AddStockTransactionResponse>(new AddStockTransactionRequest(transaction));
			// Tests use the returned object's Guid to load what was stored.
			return transaction;
		}

		/// <summary>
		/// Waits until the requests sent before it are handled: the LOCAL queue runs one at a time.
		/// </summary>
		public static void Settle() => Run<GetStockTakesRequest, GetStockTakesResponse>(new GetStockTakesRequest());

		/// <summary>
		/// The delete tests expect this to return null once the transaction is gone.
		/// </summary>
		public static StockTransactionData Load(Guid transaction) =>
			Run<LoadStockTransactionRequest, LoadStockTransactionResponse>(new LoadStockTransactionRequest(transaction)).Transaction;

		[Fact]
		public void A_contact_added_on_its_screen_appears_in_the_contacts_list()
		{
			// The product is added first because the add-contact screen offers the product list,
			// which is checked below.
			AddProduct("Strawberries", 0.4m);
			var contacts = Open(new TestContactsView(), "Stock/Contacts/Start");
			contacts.WaitShown();
			contacts.WaitShown();
			Assert.Empty(contacts.Contacts);

			var add = Open(new TestAddContactView(), "Stock/AddContact/Start");
			add.WaitShown();
			Assert.Equal("Strawberries", add.Products.Single().Name);
			// The contact is given no currency, yet the list then shows GBP from
			// FarmConfiguration. Adding also shows the contacts list again and closes the add
			// screen.
			add.Add(new ContactData { Name = "Market", Reference = "MKT", Active = true, IsCustomer = true });
			contacts.WaitShown();
			Assert.Equal(("Market", "GBP"), (contacts.Contacts.Single().Name, contacts.Contacts.Single().Currency));
			Assert.True(add.Closed);
		}

		[Fact]
		public void A_contacts_prices_are_updated_and_a_deleted_contact_leaves_the_list()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var contact = AddContact("Market");
			var contacts = Open(new TestContactsView(), "Stock/Contacts/Start");
			contacts.WaitShown();
			contacts.WaitShown();
			var update = Open(new TestUpdateContactView(), "Stock/UpdateContact/Start?guid=" + contact.Guid);
			update.WaitShown();
			update.WaitShown();

			// The new price is added to the screen's contact and saved with an empty list of
			// removed products. The contacts list is then shown again with the stored value 2.5.
			update.Contact.Products.Add(new ContactProductData { ProductGuid = product.Guid, Value = 2.5m, Active = true });
			update.SaveContact(update.Contact, new List<ContactProductData>());
			contacts.WaitShown();
			Assert.Equal(2.5m, contacts.Contacts.Single().Products.Single().Value);

			// Deleting keeps the contact's row but marks it inactive, and inactive contacts are
			// left out of the list.
			contacts.DeleteContact(contacts.Contacts.Single());
			contacts.WaitShown();
			Assert.Empty(contacts.Contacts);
			Assert.False(db.Get<ContactData>(contact.Guid).Active);
		}

		[Fact]
		public void A_despatch_is_recorded_with_a_generated_reference_then_updated_and_deleted()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var contact = AddContact("Market", product, 2m);
			// Sets the docket prefix for the test device to HF. A generated reference is HF-, then
			// the two-digit year, the day of year in three digits and a two-digit count; for
			// example, day 45 with count 1 ends in 04501.
			Run<Shell.Service.UpdateSettingRequest, Shell.Service.UpdateSettingResponse>(new Shell.Service.UpdateSettingRequest("Test device;DOCKET", "HF"));
			var view = Open(new TestAddDispatchView(), "Stock/AddDispatch/Start");
			view.WaitShown();
			view.WaitShown();
			Assert.False(view.Receipt);
			Assert.Equal(string.Format("HF-{0:yy}{1:D3}01", DateTime.Now, DateTime.Now.DayOfYear), view.Reference);
			Assert.Equal("Market", view.Customers.Single().Name);

			// Saves through the screen's Add action with the reference the screen generated. The
			// contact's price of 2 gives a value of 10 × 2 = 20.
			var saved = AddTransaction(view.Customers.Single(), view.Products.Single(), 10, DateTime.Today, reference: view.Reference, save: view.Add);
			// Reopening with the transaction Guid goes through StartUpdate, which shows the stored
			// transaction instead of an empty form.
			view = Open(new TestAddDispatchView(), "Stock/AddDispatch/StartUpdate?transactionGuid=" + saved.Guid);
			view.WaitShown();
			view.WaitShown();
			Assert.Equal(10, view.Transaction.Details.Single().Quantity);
			Assert.Equal(20m, view.Transaction.Value);

			view.Transaction.Details.Single().Quantity = 12;
			// The Load right after Update sees quantity 12 because its request queues behind the
			// update's request.
			view.Update(view.Transaction, new List<StockTransactionDetailData>(), new List<StockTransactionTotalData>());
			Assert.Equal(12, Load(saved.Guid).Details.Single().Quantity);
			Assert.NotNull(db.Get<StockTransactionData>(saved.Guid).UpdatedDate);
			view.Delete(view.Transaction);
			Assert.Null(Load(saved.Guid));
		}

		[Fact]
		public void The_despatch_list_totals_each_customer_by_weight_and_value_and_receipts_list_apart()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var market = AddContact("Market", product, 2m);
			var shop = AddContact("Shop", product, 3m);
			// Totals for yesterday to today, at a unit weight of 0.4: Market has 10 + 5 out at 2
			// each, giving weight 6 and value 30. Shop has 20 out at 3, giving weight 8 and value
			// 60. Shop's receipt of 7 and its despatch ten days back are not counted, so there are
			// 35 units and weight 14 overall.
			AddTransaction(market, product, 10, DateTime.Today.AddDays(-1));
			AddTransaction(market, product, 5, DateTime.Today);
			AddTransaction(shop, product, 20, DateTime.Today);
			AddTransaction(shop, product, 7, DateTime.Today, StockTransactionDirection.In);
			AddTransaction(shop, product, 9, DateTime.Today.AddDays(-10));

			var despatches = Open(new TestDispatchView(), "Stock/Dispatch/Show");
			// Raise fires the view's Load event with the date range.
			despatches.Raise(DateTime.Today.AddDays(-2), DateTime.Today);
			despatches.WaitShown();
			Assert.Equal(new[] { 6m, 8m }, despatches.Totals.Select(t => t.Weight).OrderBy(w => w));
			Assert.Equal(30m, despatches.Totals.Single(t => t.Name == "Market").Value);
			Assert.Equal(60m, despatches.Totals.Single(t => t.Name == "Shop").Value);
			Assert.Equal(35m, despatches.Total.ProductTotals.Sum(t => t.Quantity));
			Assert.Equal(14m, despatches.Total.Weight);

			// The same view type on the ShowReceipts route lists only the In transaction of 7.
			var receipts = Open(new TestDispatchView(), "Stock/Dispatch/ShowReceipts");
			receipts.Raise(DateTime.Today.AddDays(-2), DateTime.Today);
			receipts.WaitShown();
			Assert.Equal(7m, receipts.Totals.Single().ProductTotals.Single().Quantity);
		}

		[Fact]
		public void A_customer_shows_crates_in_the_despatch_list_when_a_later_despatch_has_none()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var market = AddContact("Market", product, 2m);
			// Only the first despatch sets a crate quantity, and it is saved by request; the later
			// despatch has none, yet the customer's total still reports crates.
			AddTransaction(market, product, 10, DateTime.Today.AddDays(-1), save: t =>
			{
				t.Details.Single().CrateQuantity = 2;
				Run<AddStockTransactionRequest, AddStockTransactionResponse>(new AddStockTransactionRequest(t));
			});
			AddTransaction(market, product, 5, DateTime.Today);

			var despatches = Open(new TestDispatchView(), "Stock/Dispatch/Show");
			despatches.Raise(DateTime.Today.AddDays(-1), DateTime.Today);
			despatches.WaitShown();
			Assert.True(despatches.Totals.Single().HasCrates);
		}

		[Fact]
		public void A_despatch_record_is_shown_verified_and_then_neither_updated_nor_deleted_from_its_screen()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var saved = AddTransaction(AddContact("Market", product, 2m), product, 10, DateTime.Today);
			var record = Open(new TestDespatchRecordView(), "Stock/DespatchRecord/Show?id=" + saved.Guid);
			record.WaitShown();
			record.WaitShown();
			Assert.Equal(StockTransactionStatus.Pending, record.Record.Status);

			// VerifyAction sends a request, so Settle waits before the status and VerifiedDate are
			// read.
			record.VerifyAction(record.Record);
			Settle();
			Assert.Equal(StockTransactionStatus.Verified, db.Get<StockTransactionData>(saved.Guid).Status);
			Assert.NotNull(db.Get<StockTransactionData>(saved.Guid).VerifiedDate);
			// A fresh edit view is registered so that, had the update action opened the despatch
			// screen, this instance would count a show. A verified record is expected to open
			// none.
			var edit = new TestAddDispatchView();
			Container.Current.RegisterInstance<IAddDispatchView>(edit);
			record.UpdateAction(Load(saved.Guid));
			Assert.Equal(0, edit.Shows);

			// Deleting still works on a verified record, and it closes the record screen.
			record.DeleteAction(record.Record);
			Settle();
			Assert.True(record.Closed);
			Assert.Null(Load(saved.Guid));
		}

		/// <summary>
		/// Adds a stock take with one product line on pallet 1 by request, without going through a
		/// screen.
		/// </summary>
		StockData AddStockTake(ProductData product, int quantity, DateTime date)
		{
			var take = new StockData { Date = date, CreatedDate = DateTime.Now };
			take.Details.Add(new StockDetailData { ProductGuid = product.Guid, Quantity = quantity, Pallet = "1" });
			Run<AddStockTakeRequest, AddStockTakeResponse>(new AddStockTakeRequest(take));
			return take;
		}

		[Fact]
		public void A_stock_take_is_added_loaded_updated_and_deleted()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var overview = new TestStockOverviewView();
			// The test expects the overview to list the takes after each add, update and delete.
			// Waiting on this registered instance's WaitListed therefore marks each change as
			// handled.
			Container.Current.RegisterInstance<IStockOverviewView>(overview);
			var view = Open(new TestStockTakeView(), "Stock/StockTake/Show");
			// The screen's product list arrives without a show, so Settle lets it land before it
			// is read.
			Settle();
			var take = new StockData { Date = DateTime.Today, CreatedDate = DateTime.Now };
			take.Details.Add(new StockDetailData { ProductGuid = view.Products.Single().Guid, Quantity = 40, Pallet = "1" });
			view.Add(take);
			overview.WaitListed();

			// Reopening with the take's id loads it. The last-stock-take message is built from the
			// take's Display text.
			view = Open(new TestStockTakeView(), "Stock/StockTake/Show?id=" + take.Guid);
			view.WaitShown();
			view.WaitShown();
			Assert.Equal("Last stock take: " + take.Display, view.LastStockTakeInfo);
			Assert.Equal("Strawberries", view.Stock.Details.Single().ProductName);
			// The old lines are copied before the list is cleared and are passed as removed. One
			// new line of 25 on pallet 2 replaces them.
			var removed = new List<StockDetailData>(view.Stock.Details);
			view.Stock.Details.Clear();
			view.Stock.Details.Add(new StockDetailData { ProductGuid = product.Guid, Quantity = 25, Pallet = "2" });
			view.UpdateStock(view.Stock, removed);
			overview.WaitListed();
			Assert.Equal(25, Run<LoadStockTakeRequest, LoadStockTakeResponse>(new LoadStockTakeRequest(take.Guid)).Stock.Details.Single().Quantity);

			// Deleting a take removes its detail rows as well, which the StockDetail query checks.
			view.DeleteStock(view.Stock);
			overview.WaitListed();
			Assert.Null(db.Get<StockData>(take.Guid));
			Assert.Empty(db.Query<StockDetailData>("SELECT * FROM StockDetail"));
		}

		[Fact]
		public void The_stock_overview_lists_the_takes_and_shows_the_movements_after_the_chosen_one()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var contact = AddContact("Market", product, 2m);
			// The take and an out transaction of 30 fall on the same day. After choosing the take,
			// Out is empty, so movements on the take's own day are not listed.
			var take = AddStockTake(product, 100, DateTime.Today.AddDays(-3));
			AddTransaction(contact, product, 30, DateTime.Today.AddDays(-3));
			var view = Open(new TestStockOverviewView(), "Stock/StockOverview/Show");
			view.WaitListed();
			Assert.Equal(take.Guid, view.StockTakes.Single().Guid);

			view.ShowCurrentStock(view.StockTakes.Single());
			view.WaitShown();
			Assert.Equal(100, view.Opening.Details.Single().Quantity);
			Assert.Empty(view.Out);

			// Each new transaction makes the open overview show again, so a wait follows each add.
			AddTransaction(contact, product, 7, DateTime.Today.AddDays(-1), StockTransactionDirection.In);
			view.WaitShown();
			AddTransaction(contact, product, 10, DateTime.Today);
			view.WaitShown();
			// In may hold entries whose reference is Picking as well as this receipt, so those are
			// filtered out before the single one is taken.
			Assert.Equal(7, view.In.Where(t => t.Reference != "Picking").Single().Totals.Single().Quantity);
			Assert.Equal(10, view.Out.Single().Totals.Single().Quantity);
		}

		[Fact]
		public void The_stock_overviews_view_option_is_kept_for_the_next_time()
		{
			var view = Open(new TestStockOverviewView(), "Stock/StockOverview/Show");
			view.WaitListed();
			// Punnets is the first option shown, and options are compared as shared instances.
			Assert.Same(ProductViewOptions.Punnets, view.Option);

			// The changed option is stored, and a newly opened overview is given Crates.
			view.ViewOptionChanged(ProductViewOptions.Crates);
			view = Open(new TestStockOverviewView(), "Stock/StockOverview/Show");
			view.WaitListed();

			Assert.Same(ProductViewOptions.Crates, view.Option);
		}

		[Fact]
		public void The_transaction_query_lists_one_row_per_product_of_each_transaction_in_the_direction()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var contact = AddContact("Market", product, 2m);
			AddTransaction(contact, product, 10, DateTime.Today);
			AddTransaction(contact, product, 4, DateTime.Today, StockTransactionDirection.In);
			var view = Open(new TestStockTransactionQueryView(), "Stock/StockTransactionQuery/Show");

			// Only today's Out transactions are asked for, so the receipt of 4 is left out. The
			// row's weight is 10 × 0.4 = 4.
			view.LoadRecords(DateTime.Today, DateTime.Today, StockTransactionDirection.Out);
			view.WaitShown();
			view.WaitShown();

			var row = view.Details.Single();
			Assert.Equal(("Market", "Strawberries", 10, 4m), (row.Customer, row.Product, row.Quantity, row.Weight));
		}

		[Fact]
		public void A_despatch_saved_with_its_totals_shows_their_weights_in_the_transaction_query()
		{
			var plums = AddProduct("Plums", 0.5m);
			var damsons = AddProduct("Damsons", 0.25m);
			var contact = AddContact("Market", plums, 2m);
			var despatch = Open(new TestAddDispatchView(), "Stock/AddDispatch/Start");
			despatch.WaitShown();
			despatch.WaitShown();
			// The despatch screen saves a total per product with the lines' unit weight.
			AddTransaction(contact, plums, 20, DateTime.Today, save: t =>
			{
				// The second line, for damsons, has no contact product. Each total copies its
				// line's product, contact product, quantity and unit weight.
				t.Details.Add(new StockTransactionDetailData { ProductGuid = damsons.Guid, Quantity = 5, UnitWeight = 0.25m, Pallet = "2" });
				t.Totals.AddRange(t.Details.Select(d => new StockTransactionTotalData
					{ ProductGuid = d.ProductGuid, ContactProductGuid = d.ContactProductGuid, Quantity = d.Quantity, UnitWeight = d.UnitWeight.Value }));
				despatch.Add(t);
			});
			var view = Open(new TestStockTransactionQueryView(), "Stock/StockTransactionQuery/Show");

			view.LoadRecords(DateTime.Today, DateTime.Today, StockTransactionDirection.Out);
			view.WaitShown();
			view.WaitShown();

			// Expected weights: damsons 5 × 0.25 = 1.25, and plums 20 × 0.5 = 10.
			Assert.Equal(new[] { ("Damsons", 1.25m), ("Plums", 10m) }, view.Details.Select(d => (d.Product, d.Weight)).OrderBy(d => d.Item1));
		}

		[Fact]
		public void Pending_invoices_are_raised_per_customer_and_then_no_longer_offered()
		{
			var product = AddProduct("Strawberries", 0.5m);
			var contact = AddContact("Market", product, 2m);
			// Both despatches are verified, with a price of 2 and a unit weight of 0.5. Their 15
			// units give value 30 and weight 7.5, gathered into one invoice of two lines for the
			// customer.
			AddTransaction(contact, product, 10, DateTime.Today, status: StockTransactionStatus.Verified);
			AddTransaction(contact, product, 5, DateTime.Today.AddDays(-1), status: StockTransactionStatus.Verified);
			var view = Open(new TestRaiseInvoiceView(), "Stock/RaiseInvoice/Start");
			view.WaitShown();

			view.Load(DateTime.Today.AddDays(-7), DateTime.Today, view.Customers.Single());
			view.WaitShown();
			var invoice = view.Invoices.Single();
			Assert.Equal((30m, 7.5m, 2), (invoice.Value, invoice.Weight, invoice.Details.Count));

			// After raising, the same range offers nothing, and every transaction is marked
			// Invoiced.
			view.Raise(invoice);
			view.Load(DateTime.Today.AddDays(-7), DateTime.Today, view.Customers.Single());
			view.WaitShown();
			Assert.Empty(view.Invoices);
			Assert.All(db.Query<StockTransactionData>("SELECT * FROM StockTransaction"), t => Assert.Equal(StockTransactionStatus.Invoiced, t.Status));
		}

		[Theory]
		[InlineData(StockTransactionStatus.Pending, false)]
		[InlineData(StockTransactionStatus.Verified, true)]
		[InlineData(StockTransactionStatus.Complete, true)]
		[InlineData(StockTransactionStatus.Invoiced, false)]
		public void Only_verified_transactions_not_yet_invoiced_are_offered_for_invoicing(StockTransactionStatus status, bool offered)
		{
			var product = AddProduct("Strawberries", 0.5m);
			var contact = AddContact("Market", product, 2m);
			AddTransaction(contact, product, 10, DateTime.Today, status: status);

			// Asks the service directly for today's pending invoices; of the four statuses, only
			// Verified and Complete yield any.
			var invoices = Run<LoadPendingInvoiceTransactionsRequest, LoadPendingInvoiceTransactionsResponse>(
				new LoadPendingInvoiceTransactionsRequest { FromDate = DateTime.Today, ToDate = DateTime.Today }).Invoices;

			Assert.Equal(offered, invoices.Any());
		}

		[Fact]
		public void Backdated_prices_reprice_the_contacts_transactions_from_that_date()
		{
			var product = AddProduct("Strawberries", 0.4m);
			var contact = AddContact("Market", product, 2m);
			var older = AddTransaction(contact, product, 10, DateTime.Today.AddDays(-5));
			var newer = AddTransaction(contact, product, 10, DateTime.Today.AddDays(-1));
			var view = Open(new TestUpdateContactView(), "Stock/UpdateContact/Start?guid=" + contact.Guid);
			view.WaitShown();
			view.WaitShown();

			// The price goes from 2 to 3, backdated to two days ago. The transaction five days
			// back keeps 10 × 2 = 20, while yesterday's becomes 10 × 3 = 30 with a unit value of
			// 3.
			view.Contact.Products.Single().Value = 3m;
			// BackdatePrices reports through a callback, so the test blocks on this event for up
			// to 20 seconds instead of using Settle.
			var done = new ManualResetEventSlim();
			view.BackdatePrices(view.Contact, DateTime.Today.AddDays(-2), ok => { Assert.True(ok); done.Set(); });

			Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
			Assert.Equal(20m, Load(older.Guid).Value);
			Assert.Equal(30m, Load(newer.Guid).Value);
			Assert.Equal(3m, Load(newer.Guid).Details.Single().UnitValue);
		}

		[Fact]
		public void Reference_numbers_count_up_through_the_day_under_the_devices_prefix()
		{
			// With no docket prefix set for the device, the reference is empty.
			Assert.Equal("", Run<GenerateReferenceNumberRequest, GenerateReferenceNumberResponse>(new GenerateReferenceNumberRequest()).Reference);
			Run<Shell.Service.UpdateSettingRequest, Shell.Service.UpdateSettingResponse>(new Shell.Service.UpdateSettingRequest("Test device;DOCKET", "HF"));

			// Three calls in a row get the counts 02, 03 and 04 under the HF prefix; for example,
			// on day 45 the first is HF-, the year, then 04502.
			var references = Enumerable.Range(0, 3).Select(i => Run<GenerateReferenceNumberRequest, GenerateReferenceNumberResponse>(new GenerateReferenceNumberRequest()).Reference).ToList();

			var day = string.Format("HF-{0:yy}{1:D3}", DateTime.Now, DateTime.Now.DayOfYear);
			Assert.Equal(new[] { day + "02", day + "03", day + "04" }, references);
		}
	}

	/// <summary>
	/// Implements every IHud member as a no-op.
	/// </summary>
	public class TestHud : IHud
	{
		public void Show(bool allowInteraction = false) { }
		public void Show(string status, bool allowInteraction = false) { }
		public void Dismiss(Action action = null) { }
		public void DismissWithSuccess(string message, Action action = null) { }
		public void DismissWithError(string message, Action action = null) { }
		public void ShowToast(string message, bool allowInteraction = false) { }
	}

	/// <summary>
	/// Each test view stores what it is passed and then calls the base Show, so a test that has
	/// waited for that show can read the field. The Action properties are assigned when the screen
	/// starts and are invoked by the tests.
	/// </summary>
	public class TestContactsView : TestView, IContactsView
	{
		public List<ContactData> Contacts;

		public void Show(List<ContactData> contacts)
		{
			Contacts = contacts;
			Show();
		}

		public Action<ContactData> DeleteContact { get; set; }
		public Action<ContactData> UpdateContact { get; set; }
		public Action AddContact { get; set; }
	}

	public class TestAddContactView : TestView, IAddContactView
	{
		public List<ProductData> Products;

		public void Show(List<ProductData> products)
		{
			Products = products;
			Show();
		}

		public Action<ContactData> Add { get; set; }
	}

	public class TestUpdateContactView : TestView, IUpdateContactView
	{
		public ContactData Contact;

		public void Show(ContactData contact, List<ProductData> products)
		{
			Contact = contact;
			Show();
		}

		public Action<ContactData, List<ContactProductData>> SaveContact { get; set; }
		public Action<ContactData> DeleteContact { get; set; }
		public Action<ContactData, DateTime, Action<bool>> BackdatePrices { get; set; }
	}

	public class TestAddDispatchView : TestView, IAddDispatchView
	{
		public bool Receipt;
		public string Reference;
		public StockTransactionData Transaction;
		public List<ContactData> Customers;
		public List<ProductData> Products;

		/// <summary>
		/// Only the receipt flag is kept; showValue is ignored.
		/// </summary>
		public void Show(bool receipt, bool showValue)
		{
			Receipt = receipt;
			Show();
		}

		public void Show(StockTransactionData transaction, bool showPrices)
		{
			Transaction = transaction;
			Show();
		}

		/// <summary>
		/// The reference comes last after products and customers, so its arrival shows the form filled.
		/// </summary>
		public void SetReference(string reference)
		{
			Reference = reference;
			Show();
		}

		/// <summary>
		/// Customers and products are stored without a show; the show from SetReference follows
		/// them.
		/// </summary>
		public void SetCustomers(List<ContactData> customers) => Customers = customers;
		public void SetProducts(List<ProductData> products) => Products = products;
		public void SetSelectedCustomer(Guid customerGuid) { }
		public Action<StockTransactionData> Add { get; set; }
		public Action<StockTransactionData, List<StockTransactionDetailData>, List<StockTransactionTotalData>> Update { get; set; }
		public Action<StockTransactionData> Delete { get; set; }
	}

	public class TestDispatchView : TestView, IDispatchView
	{
		public List<StockTransactionTotal> Totals;
		public StockTransactionTotal Total;

		/// <summary>
		/// Does not call Show. The totals arrive through SetTransaction, which does.
		/// </summary>
		public void Show(bool showRecepts, bool showValueAllowed) { }

		public void SetTransaction(List<StockTransactionTotal> transactions, StockTransactionTotal products)
		{
			Totals = transactions;
			Total = products;
			Show();
		}

		/// <summary>
		/// Tests raise Load through Raise; Display is not raised here.
		/// </summary>
		public event Action<DateTime, DateTime> Load;
		public event Action<Guid> Display;

		public void Raise(DateTime from, DateTime to) => Load(from, to);
	}

	public class TestDespatchRecordView : TestView, IDespatchRecordView
	{
		public StockTransactionData Record;

		public void Show(StockTransactionData record)
		{
			Record = record;
			Show();
		}

		public Action<StockTransactionData> DeleteAction { get; set; }
		public Action<StockTransactionData> VerifyAction { get; set; }
		public Action<StockTransactionData> UpdateAction { get; set; }
		public Action<StockTransactionData> SaveGradingAction { get; set; }
	}

	public class TestStockOverviewView : TestView, IStockOverviewView
	{
		public List<StockData> StockTakes;
		public StockData Opening;
		public List<StockTransactionData> In;
		public List<StockTransactionData> Out;

		public void Show(List<StockData> stockTakes)
		{
			StockTakes = stockTakes;
			Show();
		}

		/// <summary>
		/// Opening the overview shows the screen, then the list of takes once it is loaded.
		/// </summary>
		public void WaitListed()
		{
			WaitShown();
			WaitShown();
		}

		/// <summary>
		/// Records the opening stock and the In and Out lists; the closing stock and the products
		/// are not kept.
		/// </summary>
		public void Show(StockData openingStock, List<StockTransactionData> stockInTransactions, List<StockTransactionData> stockOutTransactions,
			StockData closingStock, List<ProductData> products)
		{
			(Opening, In, Out) = (openingStock, stockInTransactions, stockOutTransactions);
			Show();
		}

		public ProductViewOption Option;

		/// <summary>
		/// Stores the option without a show, so tests read it after WaitListed.
		/// </summary>
		public void SetViewOption(ProductViewOption viewOption) => Option = viewOption;
		public Action<ProductViewOption> ViewOptionChanged { get; set; }
		public Action<StockTransactionData> Display { get; set; }
		public Action<StockData, StockData> StockSelected { get; set; }
		public Action<StockData> ShowCurrentStock { get; set; }
		public Action<StockData> DisplayStockTake { get; set; }
	}

	public class TestStockTakeView : TestView, IStockTakeView
	{
		public List<ProductData> Products;
		public StockData Stock;

		/// <summary>
		/// Products are stored without a show, which is why the stock-take test settles before
		/// reading them.
		/// </summary>
		public void SetProducts(List<ProductData> products) => Products = products;

		public void Show(StockData stock)
		{
			Stock = stock;
			Show();
		}

		public string LastStockTakeInfo;

		public void SetLastStockTakeInfo(string message) => LastStockTakeInfo = message;
		public Action<StockData> Add { get; set; }
		public Action<StockData> DeleteStock { get; set; }
		public Action<StockData, List<StockDetailData>> UpdateStock { get; set; }
	}

	public class TestStockTransactionQueryView : TestView, IStockTransactionQueryView
	{
		public List<StockTransactionQueryDetail> Details;

		public void Show(List<StockTransactionQueryDetail> details)
		{
			Details = details;
			Show();
		}

		public Action<DateTime, DateTime, StockTransactionDirection> LoadRecords { get; set; }
	}

	public class TestRaiseInvoiceView : TestView, IRaiseInvoiceView
	{
		public List<ContactData> Customers;
		public List<Invoice> Invoices;

		/// <summary>
		/// Customers and invoices arrive through two overloads of Show, each a show that the
		/// invoice test waits for.
		/// </summary>
		public void Show(List<ContactData> customers)
		{
			Customers = customers;
			Show();
		}

		public void Show(List<Invoice> transactions)
		{
			Invoices = transactions;
			Show();
		}

		public Action<DateTime, DateTime, ContactData> Load { get; set; }
		public Action<Invoice> Raise { get; set; }
	}
}
