using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service {
	public class AdjustHousePlanRequest : Request {
	
		public HouseCycleData HouseCycle {
			get; set;
		}
		
		public CropPlan CropPlan {
			get; set;
		}
	
		/// <summary>
		/// Either fill date may be null.
		/// </summary>
		public DateTime? OldFillDate {
			get; set;
		}

		public DateTime? NewFillDate {
			get; set;
		}		
	
		public override SyncDirection? SyncDirection {
			get { return ValreTra.FarmManager.Sync.SyncDirection.Up; }
		}
	}
	
	public class AdjustHousePlanResponse : Response {
	}
	
	/// <summary>
	/// Lays a crop plan out over a cycle from its fill date, or moves the cycle's estimates with its
	/// fill date, and writes each day's estimate into the cycle's house totals.
	/// </summary>
	public class AdjustHousePlanRequestHandler : DatabaseRequestHandler<AdjustHousePlanRequest, AdjustHousePlanResponse> {
		static readonly string[] WhiteGrades = { "WhiteCups", "WhiteButtons", "WhiteFlats", "WhiteGrade2" };
		static readonly string[] ChestnutGrades = { "ChestnutCups", "ChestnutButtons", "ChestnutFlats", "ChestnutGrade2" };

		readonly IChangeTracker tracker;

		public AdjustHousePlanRequestHandler(IDatabase database, IChangeTracker tracker) : base(database) {
			// Writable, since adjusting a house plan changes stored data.
			ReadOnly = false;
			this.tracker = tracker;
		}
		
		public override AdjustHousePlanResponse Handle(AdjustHousePlanRequest request) {
			
			// Sorted by date in memory after the query, not in the SQL.
			var totals = Database.Query<HouseTotalData>("SELECT * FROM HouseTotal where htl_hcy_guid=?", request.HouseCycle.Guid).OrderBy(ht => ht.Date).ToList();
			
			var cycle = request.HouseCycle;
			var estimates = Database.Query<HouseEstimate>("SELECT * FROM HouseEstimate WHERE HST_HCY_GUID=?", cycle.Guid);

			// The estimate of each day the cycle is planned for, by date.
			var days = new Dictionary<DateTime, DayEstimate>();

			if (request.CropPlan != null) {
				SetCropPlan(cycle, request.CropPlan);
			}

			if (!request.NewFillDate.HasValue) {
				// A cycle with no fill date has nothing planned.
				foreach (var estimate in estimates) {
					DeleteEstimate(estimate);
				}
			} else if (request.CropPlan != null) {
				foreach (var estimate in estimates) {
					DeleteEstimate(estimate);
				}

				LayOut(cycle, request.CropPlan, request.NewFillDate.Value.Date, days);
			} else if (request.OldFillDate.HasValue) {
				// Without a plan the estimates move with the fill date. Example: filled on the 3rd
				// instead of the 1st, the estimate of the 20th moves to the 22nd.
				var shift = (request.NewFillDate.Value.Date - request.OldFillDate.Value.Date).Days;
				if (shift == 0) {
					return new AdjustHousePlanResponse();
				}

				foreach (var estimate in estimates) {
					estimate.Date = estimate.Date.AddDays(shift);
					Database.Update(estimate);

					var ch = new Change { TableName = "HouseEstimate", ChangeType = ChangeType.Update, Priority = ChangePriority.Normal };
					ch.Changes.Add("HST_GUID", estimate.Guid);
					ch.Changes.Add("HST_DATE", estimate.Date);
					tracker.Track(ch);
				}

				foreach (var htl in totals.Where(ht => ht.EstimatedWeightPerTonne != 0 || ht.EstimatedWeightPerMeter != 0)) {
					days[htl.Date.Date.AddDays(shift)] = new DayEstimate { Flush = htl.Flush, WeightPerTonne = htl.EstimatedWeightPerTonne, WeightPerMeter = htl.EstimatedWeightPerMeter };
				}
			} else {
				// A first fill date with no plan: there is nothing to lay out.
				return new AdjustHousePlanResponse();
			}

			WriteTotals(cycle, totals, days);

			return new AdjustHousePlanResponse();
		}

		/// <summary>
		/// Day of crop N falls N days after the fill date; each detail line gives the day's yield and
		/// one estimate per grade of the plan's colours, per tonne or per metre as the plan's unit.
		/// </summary>
		void LayOut(HouseCycleData cycle, CropPlan plan, DateTime fillDate, Dictionary<DateTime, DayEstimate> days) {
			var details = plan.Details ?? Execute<GetCropPlanRequest, GetCropPlanResponse>(new GetCropPlanRequest(plan.Guid)).CropPlan.Details;
			var perMeter = plan.Unit == PlanUnit.Meter;

			foreach (var detail in details) {
				var date = fillDate.AddDays(detail.DayOfCrop);

				days[date] = new DayEstimate {
					Flush = detail.Flush,
					WeightPerTonne = perMeter ? 0 : detail.Yield,
					WeightPerMeter = perMeter ? detail.Yield : 0
				};

				var grades = new List<string>();
				if (plan.IsWhites) {
					grades.AddRange(WhiteGrades);
				}
				if (plan.IsChestnuts) {
					grades.AddRange(ChestnutGrades);
				}

				foreach (var grade in grades) {
					var value = GradeValue(detail, grade);
					var estimate = new HouseEstimate {
						Guid = Guid.NewGuid(),
						HouseCycleGuid = cycle.Guid,
						HouseGuid = cycle.HouseGuid,
						Date = date,
						Type = grade,
						WeightPerTonne = perMeter ? 0 : value,
						WeightPerMeter = perMeter ? value : 0
					};

					Database.Insert(estimate);

					var ch = new Change { TableName = "HouseEstimate", ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal };
					ch.Changes.Add("HST_GUID", estimate.Guid);
					ch.Changes.Add("HST_HSE_GUID", estimate.HouseGuid);
					ch.Changes.Add("HST_HCY_GUID", estimate.HouseCycleGuid);
					ch.Changes.Add("HST_DATE", estimate.Date);
					ch.Changes.Add("HST_TYPE", estimate.Type);
					ch.Changes.Add("HST_WEIGHT_PER_METER", estimate.WeightPerMeter);
					ch.Changes.Add("HST_WEIGHT_PER_TONNE", estimate.WeightPerTonne);
					tracker.Track(ch);
				}
			}
		}

		static decimal GradeValue(CropPlanDetail detail, string grade) {
			switch (grade) {
				case "WhiteCups": return detail.WhiteCups;
				case "WhiteButtons": return detail.WhiteButtons;
				case "WhiteFlats": return detail.WhiteFlats;
				case "WhiteGrade2": return detail.WhiteGrade2;
				case "ChestnutCups": return detail.ChestnutCups;
				case "ChestnutButtons": return detail.ChestnutButtons;
				case "ChestnutFlats": return detail.ChestnutFlats;
				default: return detail.ChestnutGrade2;
			}
		}

		/// <summary>
		/// Every total of the cycle takes its day's estimate, or none; days with no total yet get
		/// one with nothing picked. Only a day with nothing picked takes the plan's flush.
		/// </summary>
		void WriteTotals(HouseCycleData cycle, List<HouseTotalData> totals, Dictionary<DateTime, DayEstimate> days) {
			foreach (var htl in totals) {
				DayEstimate day;
				days.TryGetValue(htl.Date.Date, out day);
				days.Remove(htl.Date.Date);

				var perTonne = day != null ? day.WeightPerTonne : 0;
				var perMeter = day != null ? day.WeightPerMeter : 0;
				var flush = day != null && htl.Weight == 0 ? day.Flush : htl.Flush;

				if (htl.EstimatedWeightPerTonne == perTonne && htl.EstimatedWeightPerMeter == perMeter && htl.Flush == flush) {
					continue;
				}

				htl.EstimatedWeightPerTonne = perTonne;
				htl.EstimatedWeightPerMeter = perMeter;
				htl.Flush = flush;
				Database.Update(htl);

				var ch = new Change { TableName = "HouseTotal", ChangeType = ChangeType.Update, Priority = ChangePriority.Normal };
				ch.Changes.Add("HTL_GUID", htl.Guid);
				ch.Changes.Add("HTL_FLUSH", htl.Flush);
				ch.Changes.Add("HTL_ESTIMATED_WEIGHT_PER_METER", htl.EstimatedWeightPerMeter);
				ch.Changes.Add("HTL_ESTIMATED_WEIGHT_PER_TONNE", htl.EstimatedWeightPerTonne);
				tracker.Track(ch);
			}

			foreach (var day in days.OrderBy(d => d.Key)) {
				var htl = new HouseTotalData {
					Guid = Guid.NewGuid(),
					FarmGuid = cycle.FarmGuid,
					HouseGuid = cycle.HouseGuid,
					HouseCycleGuid = cycle.Guid,
					Date = day.Key,
					Flush = day.Value.Flush,
					EstimatedWeightPerTonne = day.Value.WeightPerTonne,
					EstimatedWeightPerMeter = day.Value.WeightPerMeter
				};

				Database.Insert(htl);

				var ch = new Change { TableName = "HouseTotal", ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal };
				ch.Changes.Add("HTL_GUID", htl.Guid);
				ch.Changes.Add("HTL_FRM_GUID", htl.FarmGuid);
				ch.Changes.Add("HTL_HSE_GUID", htl.HouseGuid);
				ch.Changes.Add("HTL_HCY_GUID", htl.HouseCycleGuid);
				ch.Changes.Add("HTL_DATE", htl.Date);
				ch.Changes.Add("HTL_FLUSH", htl.Flush);
				ch.Changes.Add("HTL_WEIGHT", 0m);
				ch.Changes.Add("HTL_ESTIMATED_WEIGHT_PER_METER", htl.EstimatedWeightPerMeter);
				ch.Changes.Add("HTL_ESTIMATED_WEIGHT_PER_TONNE", htl.EstimatedWeightPerTonne);
				tracker.Track(ch);
			}
		}

		/// <summary>
		/// The cycle keeps the plan it was laid out from, so the house plan finds the plan's grades.
		/// </summary>
		void SetCropPlan(HouseCycleData cycle, CropPlan plan) {
			cycle.CropPlan = plan;
			if (cycle.CropPlanGuid == plan.Guid) {
				return;
			}

			cycle.CropPlanGuid = plan.Guid;
			Database.Update(cycle);

			var ch = new Change { TableName = "HouseCycle", ChangeType = ChangeType.Update, Priority = ChangePriority.Normal };
			ch.Changes.Add("HCY_GUID", cycle.Guid);
			ch.Changes.Add("HCY_CRP_GUID", cycle.CropPlanGuid);
			tracker.Track(ch);
		}

		void DeleteEstimate(HouseEstimate estimate) {
			Database.Delete(estimate);

			// Only the key is sent for a delete.
			var ch = new Change { TableName = "HouseEstimate", ChangeType = ChangeType.Delete, Priority = ChangePriority.Normal };
			ch.Changes.Add("HST_GUID", estimate.Guid);
			tracker.Track(ch);
		}

		/// <summary>
		/// One day's flush and estimated yield.
		/// </summary>
		class DayEstimate {
			public int Flush { get; set; }
			public decimal WeightPerTonne { get; set; }
			public decimal WeightPerMeter { get; set; }
		}
	}
}
