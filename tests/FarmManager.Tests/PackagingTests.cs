/*
 * Tests the packaging module end to end through its screens and requests. Each test starts a fresh
 * database with all modules, opens a test double view on a route, and checks what the double
 * received or what the requests return. The view doubles keep the lists passed to their show
 * methods and expose the user's actions as delegates or an event that the tests invoke. Products,
 * contacts, views and requests come from the StockTests and TestApp helpers, and Dispose settles
 * pending work before the database is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Packaging.Service;
using ValreTra.FarmManager.Packaging.Views;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;
using Xunit;
using static ValreTra.FarmManager.Tests.StockTests;
using static ValreTra.FarmManager.Tests.TestApp;

namespace ValreTra.FarmManager.Tests
{
	public class PackagingTests : IDisposable
	{
		readonly IDatabase db;

		public PackagingTests()
		{
			db = StartWithAllModules();
		}

		public void Dispose()
		{
			Settle();
			db.Dispose();
		}

		/// <summary>
		/// Saves one packaging item through the save request at a fixed cost of 0.1. The bool is
		/// stored as the string flag "Y" or "N", and callers read the returned object's Guid after
		/// the save.
		/// </summary>
		static PackagingData AddPackaging(string description, bool hired = false)
		{
			var packaging = new PackagingData { Description = description, Cost = 0.1m, IsHired = hired ? "Y" : "N" };
			Run<SavePackagingRequest, SavePackagingResponse>(new SavePackagingRequest(packaging));
			return packaging;
		}

		[Fact]
		public void Packaging_stock_is_saved_and_reloaded_while_some_remains()
		{
			var punnet = AddPackaging("Punnet");
			// Two waits come before the first read, so the start route is expected to show this
			// view twice before its list is filled.
			var view = Open(new TestPackagingStockView(), "Packaging/PackagingStock/Start");
			view.WaitShown();
			view.WaitShown();
			Assert.Empty(view.Packaging.Single().Stock);

			view.Save(new PackagingStockData { PackagingGuid = punnet.Guid, Supplier = "Boxes Ltd", Date = DateTime.Today, Quantity = 500, QuantityRemaining = 500 });
			// This batch is used up (QuantityRemaining 0), so the reload below must leave it out;
			// the Single call fails if it appears.
			view.Save(new PackagingStockData { PackagingGuid = punnet.Guid, Supplier = "Boxes Ltd", Date = DateTime.Today.AddDays(-30), Quantity = 200, QuantityRemaining = 0 });
			view = Open(new TestPackagingStockView(), "Packaging/PackagingStock/Start");
			view.WaitShown();
			view.WaitShown();

			var stock = view.Packaging.Single().Stock.Single();
			Assert.Equal(("Boxes Ltd", 500), (stock.Supplier, stock.QuantityRemaining));
			// Both batches share one supplier, so the supplier list must hold that name once, not
			// once per batch.
			Assert.Equal(new[] { "Boxes Ltd" }, Run<GetSuppliersRequest, GetSuppliersResponse>(new GetSuppliersRequest()).Suppliers);
		}

		[Fact]
		public void Packaging_is_added_and_updated_and_its_product_links_saved_and_deleted()
		{
			var product = AddProduct("Strawberries", 0.4m);
			// A container type inserted straight into the database; the assertion below expects
			// the screen to offer it as its only system product type.
			db.Insert(new ProductType { Guid = Guid.NewGuid(), Code = "PUN", Description = "Punnet", Type = ProductTypeType.Container });
			var view = Open(new TestPackagingView(), "Packaging/Packaging/Start");
			view.WaitShown();
			view.WaitShown();
			Assert.Equal("PUN", view.Types.Single().Code);

			view.SavePackaging(new PackagingData { Description = "Punnet", SystemCode = "PUN", IsHired = "N" });
			view.WaitShown();
			// The link uses the Guid of the packaging as the view shows it after the save, and its
			// factor of 8 is read back as 8m after the edit below.
			view.SavePackagingLink(new PackagingProductLinkData { PackagingGuid = view.Packaging.Single().Guid, ProductGuid = product.Guid, Factor = 8 });
			view.WaitShown();
			// The object held by the view is edited and saved back, so the link saved above must
			// survive a save of its parent.
			view.Packaging.Single().Description = "Punnet 400g";
			view.SavePackaging(view.Packaging.Single());
			view.WaitShown();
			var link = view.Packaging.Single().ProductLinks.Single();
			Assert.Equal(("Punnet 400g", "Strawberries", 8m), (view.Packaging.Single().Description, link.Product.Name, link.Factor));

			view.DeletePackagingLink(link);
			view.WaitShown();
			Assert.Empty(view.Packaging.Single().ProductLinks);
			// Checks the table itself, so the delete must reach the database and not only the
			// view's list.
			Assert.Empty(db.Query<PackagingProductLinkData>("SELECT * FROM PackagingProductLink"));
		}

		[Fact]
		public void A_hire_record_is_saved_and_listed_with_the_contacts_balances()
		{
			var crate = AddPackaging("Crate", hired: true);
			var contact = AddContact("Market");
			var view = Open(new TestPackagingHireView(), "Packaging/PackagingHire/Start");
			view.WaitShown();
			view.WaitShown();
			// The contact list is filled before any hire record exists.
			Assert.Equal("Market", view.Contacts.Single().Name);

			// One outgoing movement of 12 crates, with the closing balance worked out by the
			// caller (0 + 12).
			view.Save(new PackagingHireData { ContactGuid = contact.Guid, PackagingGuid = crate.Guid, Date = DateTime.Today, QuantityOut = 12, BalanceClosing = 12 });
			// The record range runs from seven days back through today, so today's movement falls
			// inside it.
			view.LoadRecords(view.Contacts.Single(), DateTime.Today.AddDays(-7), DateTime.Today);
			view.WaitShown();
			Assert.Equal(12, view.Records.Single().QuantityOut);

			view.LoadContact(view.Contacts.Single(), DateTime.Today.AddDays(-7), DateTime.Today);
			view.WaitShown();
			Assert.Equal(("Crate", 12), (view.Balances.Single().Packaging.Description, view.Balances.Single().BalanceClosing));
		}

		[Theory]
		[InlineData(-12, 0)]
		[InlineData(-8, 10)]
		[InlineData(-4, 6)]
		[InlineData(0, 9)]
		public void The_hire_balance_is_the_closing_balance_of_the_last_movement_up_to_the_end_of_the_range(int toDay, int balance)
		{
			var crate = AddPackaging("Crate", hired: true);
			AddPackaging("Punnet");
			var contact = AddContact("Market");
			// Three crate movements, each closing = opening + out - in: day -10 gives 0 + 10 - 0 =
			// 10, day -6 gives 10 + 0 - 4 = 6, day -2 gives 6 + 3 - 0 = 9. The theory rows read
			// the balance at the range end: -12 comes before any movement so 0, -8 gives 10, -4
			// gives 6, 0 gives 9.
			foreach (var (day, opening, quantityOut, quantityIn) in new[] { (-10, 0, 10, 0), (-6, 10, 0, 4), (-2, 6, 3, 0) })
				Run<SavePackagingHireRequest, SavePackagingHireResponse>(new SavePackagingHireRequest(new PackagingHireData
				{
					ContactGuid = contact.Guid, PackagingGuid = crate.Guid, Date = DateTime.Today.AddDays(day),
					BalanceOpening = opening, QuantityOut = quantityOut, QuantityIn = quantityIn, BalanceClosing = opening + quantityOut - quantityIn
				}));

			var balances = Run<GetPackagingHireBalanceRequest, GetPackagingHireBalanceResponse>(
				new GetPackagingHireBalanceRequest(contact.Guid, DateTime.Today.AddDays(-30), DateTime.Today.AddDays(toDay))).Balances;

			// Single needs exactly one row, so the unhired punnet must not appear, and the crate
			// must appear with 0 even when the range ends before its first movement.
			Assert.Equal(balance, balances.Single().BalanceClosing);
		}

		[Fact]
		public void The_packaging_stock_overview_opens()
		{
			var view = Open(new TestPackagingStockOverviewView(), "Packaging/StockOverview/Start");

			Assert.Equal(1, view.Shows);
		}
	}

	public class TestPackagingStockView : TestView, IPackagingStockView
	{
		public List<PackagingData> Packaging;

		/// <summary>
		/// The list is stored before the base Show call, so it is already set when a waiting test
		/// goes on to read it.
		/// </summary>
		public void ShowStock(List<PackagingData> packaging)
		{
			Packaging = packaging;
			Show();
		}

		/// <summary>
		/// Save raises this to act as the user; raising it with no subscriber throws
		/// NullReferenceException, so it must be subscribed once the screen has started.
		/// </summary>
		public event Action<PackagingStockData> SaveStock;

		public void Save(PackagingStockData stock) => SaveStock(stock);
	}

	public class TestPackagingView : TestView, IPackagingView
	{
		public List<PackagingData> Packaging;
		public List<ProductType> Types;

		/// <summary>
		/// The product list is not kept; the tests check only the packaging list.
		/// </summary>
		public void Display(List<PackagingData> packaging, List<ProductData> products)
		{
			Packaging = packaging;
			Show();
		}

		public void SetupSystemProducts(List<ProductType> types) => Types = types;

		/// <summary>
		/// The tests call these delegates as the user would; calling one before it is assigned
		/// throws NullReferenceException.
		/// </summary>
		public Action<PackagingData> SavePackaging { get; set; }
		public Action<PackagingProductLinkData> SavePackagingLink { get; set; }
		public Action<PackagingProductLinkData> DeletePackagingLink { get; set; }
	}

	public class TestPackagingHireView : TestView, IPackagingHireView
	{
		public List<ContactData> Contacts;
		public List<PackagingHireData> Balances;
		public List<PackagingHireData> Records;

		public void ShowContacts(List<ContactData> contacts)
		{
			Contacts = contacts;
			Show();
		}

		/// <summary>
		/// Balances and records go to separate fields, so loading one does not clear the other.
		/// </summary>
		public void ShowBalances(List<PackagingHireData> balances)
		{
			Balances = balances;
			Show();
		}

		public void ShowRecords(List<PackagingHireData> records)
		{
			Records = records;
			Show();
		}

		public Action<ContactData, DateTime, DateTime> LoadContact { get; set; }
		public Action<ContactData, DateTime, DateTime> LoadRecords { get; set; }
		public Action<PackagingHireData> Save { get; set; }
	}

	public class TestPackagingStockOverviewView : TestView, IStockOverviewView
	{
	}
}
