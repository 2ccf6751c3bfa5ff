/*
 * Tests crop planning and forecasting: plans saved and edited through the setup and editor
 * screens, house estimates summed into forecasts beside customer forecasts, a house plan that sets
 * estimates beside what was picked, and crop plans laid over house cycles when they are filled or
 * moved. Helpers insert houses, cycles, estimates and picked totals straight into the database as
 * day offsets from one fixed fill date, tied to the signed-in user's farm, while plans and
 * forecasts go through the service requests. Screens are reached through a route or a menu action
 * after a test double view is registered in the container, and its show methods keep the lists the
 * assertions read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Configuration;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.Planning.Views;
using ValreTra.FarmManager.Startup;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;
using Xunit;
using static ValreTra.FarmManager.Tests.TestApp;

namespace ValreTra.FarmManager.Tests
{
	public class PlanningTests : IDisposable
	{
		/// <summary>
		/// Fixed, so every day offset lands on a known calendar day; the forecast test matches the
		/// submitted range end as text.
		/// </summary>
		static readonly DateTime Fill = new DateTime(2024, 3, 1);

		readonly IDatabase db;
		readonly Guid farm;

		public PlanningTests()
		{
			db = StartWithAllModules();
			// Read from the signed-in user, so every inserted row carries that user's farm.
			farm = ServiceLocator.Current.GetInstance<IUserService>().User.FarmGuid;
		}

		public void Dispose() => db.Dispose();

		/// <summary>
		/// WhiteButtons takes whatever part of the yield is not cups: Detail(17, 1, 10, 4) gives 4
		/// cups and 6 buttons.
		/// </summary>
		static CropPlanDetail Detail(int day, int flush, decimal yield, decimal cups = 0) =>
			new CropPlanDetail { DayOfCrop = day, Flush = flush, Yield = yield, WhiteCups = cups, WhiteButtons = yield - cups };

		CropPlan SavePlan(string name, PlanUnit unit, params CropPlanDetail[] details)
		{
			// Details is a new list made from the array, so tests can remove lines from it later;
			// every plan saved here is active and set to whites.
			var plan = new CropPlan { Name = name, IsActive = true, IsWhites = true, Unit = unit, Details = details.ToList() };
			Run<SaveCropPlanRequest, SaveCropPlanResponse>(new SaveCropPlanRequest(plan, null));
			return plan;
		}

		HouseCycleData AddCycle(string house, decimal? compostWeight, int area, string deleted = "N")
		{
			var h = new HouseData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = house, Area = area, Active = "Y" };
			db.Insert(h);
			// Each cycle gets a new house of the same area. A null compost weight makes the cycle
			// count per metre rather than per tonne, as the house plan and forecast figures below
			// show.
			var cycle = new HouseCycleData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = h.Guid, SequenceYear = 2024, Sequence = 1, FillDate = Fill, CompostWeight = compostWeight, Area = area, IsDeleted = deleted };
			db.Insert(cycle);
			return cycle;
		}

		/// <summary>
		/// Each estimate holds a figure per tonne of compost and one per metre of area; perMeter
		/// defaults to 0, so most calls give only the per-tonne figure.
		/// </summary>
		void AddEstimate(HouseCycleData cycle, int day, string type, decimal perTonne, decimal perMeter = 0) =>
			db.Insert(new HouseEstimate { Guid = Guid.NewGuid(), HouseCycleGuid = cycle.Guid, HouseGuid = cycle.HouseGuid, Date = Fill.AddDays(day), Type = type, WeightPerTonne = perTonne, WeightPerMeter = perMeter });

		HouseTotalData Picked(HouseCycleData cycle, int day, float weight)
		{
			// Picked rows are always flush 1 and dated as day offsets from the fill date.
			var total = new HouseTotalData { Guid = Guid.NewGuid(), FarmGuid = farm, HouseGuid = cycle.HouseGuid, HouseCycleGuid = cycle.Guid, Date = Fill.AddDays(day), Flush = 1, Weight = weight };
			db.Insert(total);
			return total;
		}

		/// <summary>
		/// Covers 60 days from fill, which takes in every day offset used here (at most 25).
		/// </summary>
		List<HouseTotalData> HousePlan(HouseCycleData cycle) =>
			Run<GetHousePlanRequest, GetHousePlanResponse>(new GetHousePlanRequest(cycle.HouseGuid, Fill, Fill.AddDays(60))).HouseTotals;

		[Fact]
		public void The_configuration_menu_opens_the_crop_plan_setup_which_lists_active_plans_and_drops_a_deleted_one()
		{
			SavePlan("Winter", PlanUnit.Tonne);
			SavePlan("Autumn", PlanUnit.Tonne);
			var view = new TestCropPlanSetupView();
			// The double is registered before the menu action runs, so the screen the action
			// starts uses it.
			Container.Current.RegisterInstance<ICropPlanSetupView>(view);

			new ConfigurationModule().GetChildActions().Single(a => a.Name == "CROP_PLAN_SETUP").Execute();
			view.WaitShown();
			view.WaitShown();
			// Saved as Winter then Autumn, the plans come back ordered by name, so index 0 below
			// is Autumn.
			Assert.Equal(new[] { "Autumn", "Winter" }, view.Plans.Select(p => p.Name));

			view.DeletePlan(view.Plans[0]);
			view.WaitShown();
			Assert.Equal(new[] { "Winter" }, view.Plans.Select(p => p.Name));
		}

		[Fact]
		public void A_plan_added_in_the_editor_is_listed_and_saved_again_without_the_lines_taken_out()
		{
			var setup = new TestCropPlanSetupView();
			var editor = new TestCropPlanEditorView();
			Container.Current.RegisterInstance<ICropPlanSetupView>(setup);
			Container.Current.RegisterInstance<ICropPlanEditorView>(editor);
			Navigator.Go("Planning/CropPlanSetup/Start");
			setup.WaitShown();
			setup.WaitShown();

			// AddPlan only opens the editor for adding; the plan itself arrives through the
			// editor's SavePlan, with an empty list of removed lines.
			setup.AddPlan();
			Assert.True(editor.Adding);
			editor.SavePlan(new CropPlan { Name = "Summer", IsActive = true, Details = new List<CropPlanDetail> { Detail(17, 1, 10), Detail(18, 1, 8), Detail(25, 2, 6) } }, new List<CropPlanDetail>());
			setup.WaitShown();

			setup.EditPlan(setup.Plans.Single());
			editor.WaitShown();
			editor.WaitShown();
			var plan = editor.Plan;
			// Day 25 is taken out and passed as a removed line, and day 17 changes from 10 to 12,
			// so the saved plan must read 17:12 and 18:8.
			var dropped = plan.Details.Single(d => d.DayOfCrop == 25);
			plan.Details.Remove(dropped);
			plan.Details.Single(d => d.DayOfCrop == 17).Yield = 12;
			editor.SavePlan(plan, new List<CropPlanDetail> { dropped });
			setup.WaitShown();

			Assert.Equal(new[] { "17:12", "18:8" }, setup.Plans.Single().Details.Select(d => d.DayOfCrop + ":" + d.Yield.ToString("0.#")));
		}

		[Fact]
		public void The_forecast_shows_house_estimates_beside_customer_forecasts_saves_an_edit_and_submits_the_range()
		{
			db.Insert(new ProductType { Guid = Guid.NewGuid(), FarmGuid = farm, Code = "WhiteCups", Description = "Cups", Type = ProductTypeType.Product });
			var customer = new ContactData { Guid = Guid.NewGuid(), FarmGuid = farm, Reference = "M1", Name = "Market", Active = true, IsCustomer = true };
			db.Insert(customer);
			// House 1 has 20 t of compost and a per-tonne estimate of 5 cups on day 17, so the
			// expected total is 5 × 20 = 100.
			AddEstimate(AddCycle("House 1", 20, 100), 17, "WhiteCups", 5);
			var view = new TestForecastView();
			Container.Current.RegisterInstance<IForecastView>(view);
			var day = Fill.AddDays(17);

			Navigator.Go("Planning/Forecast/Start");
			view.WaitShown();
			// The customer forecast of 40 for day 17 is saved before the load, so the load that
			// follows must include it.
			view.UpdateCustomerForecastAction(day, customer.Guid, "WhiteCups", 40);
			view.Load(day, day.AddDays(6));
			view.WaitShown();

			Assert.Equal("WhiteCups", view.Types.Single().Code);
			Assert.Equal("Market", view.Customers.Single().Name);
			Assert.Equal(100, view.Totals.Single().WeightPerTonne);
			Assert.Equal(("Market", 40m), view.ContactForecasts.Select(f => (f.Contact.Name, f.Weight)).Single());

			// Submits day 17 to day 23; the queued request text must contain that last day in ISO
			// form, which the fixed fill date pins down.
			view.SubmitAction(day, day.AddDays(6));
			view.Load(day, day);
			view.WaitShown();
			// Reads the outbound sync queue table, not anything sent to a server.
			var sent = db.Query<SyncRouter.OutboundQueueData>("SELECT * FROM SyncOutboundQueue").Select(q => q.Content);
			Assert.Contains(sent, c => c.Contains("SubmitGrowerForecastRequest") && c.Contains("2024-03-24"));
		}

		[Fact]
		public void Forecast_totals_add_up_the_houses_estimates_per_day_and_type_leaving_out_deleted_cycles()
		{
			// One cycle counts by compost weight (20 t), the other by area (100, no compost
			// weight). The expected figures are day 17 cups 5 × 20 + 0.5 × 100 = 150, flats 0.25 ×
			// 100 = 25, and day 18 cups 1 × 20 = 20.
			var byCompost = AddCycle("House 1", 20, 100);
			var byArea = AddCycle("House 2", null, 100);
			AddEstimate(byCompost, 17, "WhiteCups", 5);
			AddEstimate(byArea, 17, "WhiteCups", 0, 0.5m);
			AddEstimate(byArea, 17, "WhiteFlats", 0, 0.25m);
			AddEstimate(byCompost, 18, "WhiteCups", 1);
			// This cycle is marked deleted; if it were counted, its 9 per tonne would add 9 × 20 =
			// 180 to day 17 cups.
			AddEstimate(AddCycle("House 3", 20, 100, "Y"), 17, "WhiteCups", 9);

			var totals = Run<GetForecastRequest, GetForecastResponse>(new GetForecastRequest { FromDate = Fill.AddDays(17), ToDate = Fill.AddDays(18) }).Totals;

			// Both sides are ordered as text, so the order the totals come back in does not
			// matter.
			Assert.Equal(new[] { "17 WhiteCups 150", "17 WhiteFlats 25", "18 WhiteCups 20" },
				totals.Select(t => (t.Date - Fill).Days + " " + t.Type + " " + t.WeightPerTonne.ToString("0.#")).OrderBy(t => t));
		}

		[Fact]
		public void A_customers_forecast_for_a_day_and_type_is_replaced_when_saved_again()
		{
			var customer = new ContactData { Guid = Guid.NewGuid(), FarmGuid = farm, Reference = "M1", Name = "Market", Active = true, IsCustomer = true };
			db.Insert(customer);

			foreach (var weight in new[] { 40m, 25m })
				Run<SaveCustomerForecastRequest, SaveCustomerForecastResponse>(new SaveCustomerForecastRequest { Customer = customer.Guid, Date = Fill, Type = "WhiteCups", Weight = weight });
			Run<SaveCustomerForecastRequest, SaveCustomerForecastResponse>(new SaveCustomerForecastRequest { Customer = customer.Guid, Date = Fill, Type = "WhiteFlats", Weight = 5 });

			var forecasts = Run<GetForecastRequest, GetForecastResponse>(new GetForecastRequest { FromDate = Fill, ToDate = Fill }).ContactForecasts;
			Assert.Equal(new[] { "WhiteCups 25", "WhiteFlats 5" }, forecasts.Select(f => f.Type + " " + f.Weight.ToString("0.#")).OrderBy(f => f));
		}

		[Theory]
		[InlineData(20, 25, 0)]
		[InlineData(null, 0, 2)]
		public void The_house_plan_shows_each_houses_estimates_beside_what_was_picked_per_tonne_or_else_per_metre(int? compostWeight, int perTonne, int perMeter)
		{
			var cycle = AddCycle("House 1", compostWeight, 250);
			AddEstimate(cycle, 17, "WhiteCups", 5);
			var product = new ProductData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = "Cups 2.5", Weight = 2.5m, SystemCode = "WhiteCups", Active = true };
			var audit = new ProductAuditData { Guid = Guid.NewGuid(), ProductGuid = product.Guid, StartDate = Fill, Weight = 2.5m };
			db.Insert(product);
			db.Insert(audit);
			// The total weighs 500, which matches its detail row of 200 units of a 2.5 product
			// whose audit starts at the fill date.
			var total = Picked(cycle, 17, 500);
			db.Insert(new HouseTotalDetailData { Guid = Guid.NewGuid(), HouseTotalGuid = total.Guid, ProductGuid = product.Guid, ProductAuditGuid = audit.Guid, Quantity = 200 });
			var view = new TestHousePlanView();
			Container.Current.RegisterInstance<IHousePlanView>(view);

			Navigator.Go("Planning/HousePlan/Start");
			view.WaitShown();
			view.LoadData(Fill, Fill.AddDays(30));
			view.WaitShown();

			Assert.Equal("House 1", view.Houses.Single().Name);
			// The stored estimate comes back as entered (5), not scaled by compost or area.
			Assert.Equal(5, view.Estimates.Single().WeightPerTonne);
			Assert.Equal(("WhiteCups", (decimal)perTonne, (decimal)perMeter), view.Actuals.Select(a => (a.Type, a.WeightPerTonne, a.WeightPerMeter)).Single());
		}

		[Theory]
		[InlineData(PlanUnit.Tonne)]
		[InlineData(PlanUnit.Meter)]
		public void A_crop_plan_laid_over_a_cycle_gives_each_day_of_crop_its_estimate_by_grade_in_the_plans_unit(PlanUnit unit)
		{
			var cycle = AddCycle("House 1", 20, 250);
			// Day 17 yields 10, of which 4 are cups; day 25 yields 6 with no cups.
			var plan = SavePlan("Standard", unit, Detail(17, 1, 10, 4), Detail(25, 2, 6));

			Run<AdjustHousePlanRequest, AdjustHousePlanResponse>(new AdjustHousePlanRequest { HouseCycle = cycle, CropPlan = plan, NewFillDate = Fill });

			var totals = HousePlan(cycle);
			// Picks the estimate column that matches the plan's unit, so both theory rows expect
			// the same numbers.
			Func<decimal, decimal, decimal> inUnit = (perTonne, perMeter) => unit == PlanUnit.Tonne ? perTonne : perMeter;
			Assert.Equal(new[] { "17 1 10", "25 2 6" }, totals.Select(t => (t.Date - Fill).Days + " " + t.Flush + " " + inUnit(t.EstimatedWeightPerTonne, t.EstimatedWeightPerMeter).ToString("0.#")));
			// The first day is split over four grades: buttons 10 - 4 = 6, cups 4, and 0 for the
			// grades the plan line does not give.
			Assert.Equal(new[] { "WhiteButtons 6", "WhiteCups 4", "WhiteFlats 0", "WhiteGrade2 0" },
				totals[0].Estimates.Select(e => e.Type + " " + inUnit(e.WeightPerTonne, e.WeightPerMeter).ToString("0.#")).OrderBy(e => e));
			Assert.Equal("Standard", totals[0].Cycle.CropPlan.Name);
		}

		[Fact]
		public void Moving_the_fill_date_moves_the_estimates_and_keeps_what_was_picked()
		{
			var cycle = AddCycle("House 1", 20, 250);
			Picked(cycle, 17, 300);
			var plan = SavePlan("Standard", PlanUnit.Tonne, Detail(17, 1, 10, 4));
			Run<AdjustHousePlanRequest, AdjustHousePlanResponse>(new AdjustHousePlanRequest { HouseCycle = cycle, CropPlan = plan, NewFillDate = Fill });

			// Only the old and new fill dates are given, with no plan, so the estimate moves from
			// day 17 to day 19 while the 300 picked on day 17 stays where it was.
			Run<AdjustHousePlanRequest, AdjustHousePlanResponse>(new AdjustHousePlanRequest { HouseCycle = cycle, OldFillDate = Fill, NewFillDate = Fill.AddDays(2) });

			var totals = HousePlan(cycle);
			// Each row reads day, picked weight, per-tonne estimate and number of grade estimates:
			// day 17 keeps only the pick, and day 19 carries 10 with its four grades.
			Assert.Equal(new[] { "17 300 0 0", "19 0 10 4" }, totals.Select(t => (t.Date - Fill).Days + " " + t.Weight + " " + t.EstimatedWeightPerTonne.ToString("0.#") + " " + t.Estimates.Count));
		}

		[Fact]
		public void A_house_filled_with_a_crop_plan_gets_its_estimates_from_the_plan()
		{
			var plan = SavePlan("Standard", PlanUnit.Tonne, Detail(17, 1, 10, 4));
			var house = new HouseData { Guid = Guid.NewGuid(), FarmGuid = farm, Name = "House 1", Area = 250, Active = "Y" };
			db.Insert(house);

			// Adding the cycle with a plan lays the plan over it at the fill date, with no
			// separate adjust request.
			var cycle = Run<AddCycleRequest, AddCycleResponse>(new AddCycleRequest { House = house, FillDate = Fill, Area = 250, CompostWeight = 20, CropPlan = plan }).Cycle;

			var total = HousePlan(cycle).Single();
			Assert.Equal((17, 10m, "Standard"), ((total.Date - Fill).Days, total.EstimatedWeightPerTonne, total.Cycle.CropPlan.Name));
			Assert.Equal(4m, total.Estimates.Single(e => e.Type == "WhiteCups").WeightPerTonne);
		}

		[Fact]
		public void An_edited_daily_estimate_is_saved_and_reloaded()
		{
			var cycle = AddCycle("House 1", 20, 250);
			var plan = SavePlan("Standard", PlanUnit.Tonne, Detail(17, 1, 10, 4));
			Run<AdjustHousePlanRequest, AdjustHousePlanResponse>(new AdjustHousePlanRequest { HouseCycle = cycle, CropPlan = plan, NewFillDate = Fill });
			var total = HousePlan(cycle).Single();

			// Changes one grade, the day's total and the flush before saving, and all three must
			// come back on reload.
			total.Estimates.Single(e => e.Type == "WhiteCups").WeightPerTonne = 7;
			total.EstimatedWeightPerTonne = 13;
			total.Flush = 2;
			Run<SaveDailyEstimateRequest, SaveDailyEstimateResponse>(new SaveDailyEstimateRequest(total));

			var reloaded = HousePlan(cycle).Single();
			Assert.Equal((13m, 2, 7m), (reloaded.EstimatedWeightPerTonne, reloaded.Flush, reloaded.Estimates.Single(e => e.Type == "WhiteCups").WeightPerTonne));
		}

		public class TestCropPlanSetupView : TestView, ICropPlanSetupView
		{
			public List<CropPlan> Plans;

			public void Show(List<CropPlan> plans)
			{
				Plans = plans;
				Show();
			}

			public Action AddPlan { get; set; }
			public Action<CropPlan> EditPlan { get; set; }
			public Action<CropPlan> DeletePlan { get; set; }
		}

		public class TestCropPlanEditorView : TestView, ICropPlanEditorView
		{
			public bool Adding;
			public CropPlan Plan;

			/// <summary>
			/// ShowForAdd does not call Show, so the test checks Adding rather than waiting for a
			/// show.
			/// </summary>
			public void ShowForAdd() => Adding = true;

			public void Show(CropPlan cropPlan)
			{
				Plan = cropPlan;
				Show();
			}

			public Action<CropPlan, List<CropPlanDetail>> SavePlan { get; set; }
			public Action<CropPlan> DeletePlan { get; set; }
		}

		public class TestForecastView : TestView, IForecastView
		{
			public List<ProductType> Types;
			public List<ContactData> Customers;
			public List<HouseEstimate> Totals;
			public List<ContactForecast> ContactForecasts;

			public Action<DateTime, DateTime> SubmitAction { get; set; }
			public Action<DateTime, DateTime> Load { get; set; }
			public Action<DateTime, Guid, string, decimal> UpdateCustomerForecastAction { get; set; }

			/// <summary>
			/// The two Setup overloads are told apart by the list's element type.
			/// </summary>
			public void Setup(List<ProductType> types) => Types = types;

			public void Setup(List<ContactData> customers) => Customers = customers;

			public void Show(List<HouseEstimate> totals, List<ContactForecast> contactForecasts)
			{
				Totals = totals;
				ContactForecasts = contactForecasts;
				Show();
			}
		}

		public class TestHousePlanView : TestView, IHousePlanView
		{
			public List<HouseData> Houses;
			public List<HouseEstimate> Estimates;
			public List<HouseEstimate> Actuals;

			/// <summary>
			/// Product types are ignored; the house plan tests check only houses, estimates and
			/// actuals.
			/// </summary>
			public void Setup(List<ProductType> productTypes)
			{
			}

			public void Setup(List<HouseData> houses) => Houses = houses;

			public Action<DateTime, DateTime> LoadData { get; set; }

			public void Show(List<HouseEstimate> estimates, List<HouseEstimate> actuals)
			{
				Estimates = estimates;
				Actuals = actuals;
				Show();
			}
		}
	}
}
