/*
 * Creates a house cycle, numbers it within its fill year, and closes the house's previous open
 * cycle. Handle inserts the row and tracks an insert change built by BuildChange. It can run
 * AdjustHousePlanRequest for a chosen crop plan. It then sets an end date on the latest earlier
 * cycle if that cycle has none, and tracks that update as well.
 */
using System;
using System.Linq;

using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Houses.Service
{
	public class AddCycleRequestHandler : DatabaseRequestHandler<AddCycleRequest, AddCycleResponse>
	{
        private readonly IChangeTracker changeTracker;
        private readonly IUserService userService;
        private readonly ICache cache;

        /// <summary>
        /// ReadOnly is set to false so the base handler treats this as a writing handler.
        /// </summary>
        public AddCycleRequestHandler(IDatabase database, IChangeTracker changeTracker, IUserService userService, ICache cache) : base(database)
        {
            ReadOnly = false;

            this.changeTracker = changeTracker;
            this.userService = userService;
            this.cache = cache;
        }

		public override AddCycleResponse Handle(AddCycleRequest request)
		{
            // The cached HouseCycle entry is removed before any write, so it is gone even if a
            // later step throws.
            this.cache.Remove("HouseCycle");

			//get the last cycle of the fill year to determine the sequence
			int sequence = Database.Query<HouseCycleData>("SELECT * FROM HouseCycle WHERE HCY_HSE_GUID=? AND HCY_SEQUENCE_YEAR=? ORDER BY HCY_SEQUENCE DESC", new object[] { request.House.Guid, request.FillDate.Year }).FirstOrDefault()?.Sequence ?? 0;
            // Sequence example: if the house's highest sequence for fill year 2023 is 3, the new
            // cycle gets 4. A year with no cycles yet gives 0 + 1 = 1. The fill date is truncated
            // to its date part.
            HouseCycleData newCycle = new HouseCycleData()
				{
					Guid = Guid.NewGuid(),
                    FarmGuid = userService.User.FarmGuid,
					HouseGuid = request.House.Guid,
                    SequenceYear = request.FillDate.Year,
					Sequence = sequence + 1,
					FillDate = request.FillDate.Date,
					Area = request.Area.GetValueOrDefault(0),
					CompostWeight = request.CompostWeight,
					Notes = request.Notes,
					Moisture = request.Moisture,
					CompostSupplier = request.CompostSupplier == null ? (Guid?)null : request.CompostSupplier.Guid,
					CasingSupplier = request.CasingSupplier == null ? (Guid?)null : request.CasingSupplier.Guid,
					Spawn = request.Spawn,
					CompostHasSupplement = request.CompostHasSupplement,
                    Type = request.Type,
					IsDeleted = "N"
				};


			// The cycle is inserted before the plan adjustment runs, because that request is
			// handed the new cycle.
			Database.Insert(newCycle);

			var change = BuildChange(newCycle);
			changeTracker.Track(change);

			// A crop plan chosen at the fill lays out the new cycle's estimates from its fill date.
			if (request.CropPlan != null)
				Execute<AdjustHousePlanRequest, AdjustHousePlanResponse>(new AdjustHousePlanRequest { HouseCycle = newCycle, CropPlan = request.CropPlan, NewFillDate = newCycle.FillDate });

			// Finds the cycle with the latest fill date strictly before the new one. A cycle with
			// the same fill date is not picked.
			var lastCycleData = Database.Query<HouseCycleData>("SELECT * FROM HouseCycle where HCY_HSE_GUID = ? AND HCY_FILL_DATE < ? ORDER BY HCY_FILL_DATE DESC LIMIT 1", new object[] { newCycle.HouseGuid, newCycle.FillDate.Value}).FirstOrDefault();
			if (lastCycleData != null)
			{
				if (!lastCycleData.EndDate.HasValue)
				{
					// An open previous cycle ends the day before the new fill. For example, a fill
					// on 10 March sets the end date to 9 March. A previous cycle that already has
					// an end date is left unchanged.
					lastCycleData.EndDate = newCycle.FillDate.Value.AddDays(-1).Date;
					Database.Update(lastCycleData);

					// The change carries only the key and the new end date, so only that column is
					// sent.
					var change2 = new Change();
					change2.TableName = "HouseCycle";
					change2.ChangeType = ChangeType.Update;
					change2.Priority = ChangePriority.Low;
					change2.Changes.Add("HCY_GUID", lastCycleData.Guid);
					change2.Changes.Add("HCY_END_DATE", lastCycleData.EndDate.Value);
					changeTracker.Track(change2);
				}
			}

			return new AddCycleResponse() { Cycle = newCycle };
		}

		/// <summary>
		/// Builds the sync insert record for a new cycle. Key, farm, house, sequence, year, fill
		/// date, area and deleted flag are always included. Optional fields are added only when
		/// they have a value, and text fields only when they are not blank.
		/// </summary>
		private Change BuildChange(HouseCycleData cycle)
		{
			var change = new Change();
			change.TableName = "HouseCycle";
			change.Priority = ChangePriority.Low;
			change.ChangeType = ChangeType.Insert;

			change.Changes.Add("HCY_GUID", cycle.Guid);
            change.Changes.Add("HCY_FRM_GUID", cycle.FarmGuid);
            change.Changes.Add("HCY_HSE_GUID", cycle.HouseGuid);
			change.Changes.Add("HCY_SEQUENCE", cycle.Sequence);
			change.Changes.Add("HCY_SEQUENCE_YEAR", cycle.SequenceYear);
			change.Changes.Add("HCY_FILL_DATE", cycle.FillDate.Value.Date);
			change.Changes.Add("HCY_AREA", cycle.Area);
			if (cycle.CompostWeight.HasValue)
				change.Changes.Add("HCY_COMPOST_WEIGHT", cycle.CompostWeight.Value);
			if (cycle.CompostSupplier.HasValue)
				change.Changes.Add("HCY_COMPOST_SUP_GUID", cycle.CompostSupplier.Value);
			if (cycle.CompostHasSupplement.HasValue)
				change.Changes.Add("HCY_COMPOST_SUPPLEMENT", cycle.CompostHasSupplement.Value);
			if(!string.IsNullOrWhiteSpace(cycle.Spawn))
				change.Changes.Add("HCY_COMPOST_SPAWN", cycle.Spawn);
			if(!string.IsNullOrWhiteSpace(cycle.Notes))
				change.Changes.Add("HCY_NOTES", cycle.Notes);
			if (cycle.CasingSupplier.HasValue)
				change.Changes.Add("HCY_CASING_SUP_GUID", cycle.CasingSupplier.Value);
			if (cycle.Moisture.HasValue)
				change.Changes.Add("HCY_MOISTURE", cycle.Moisture);
            if (!string.IsNullOrWhiteSpace(cycle.Type))
                change.Changes.Add("HCY_TYPE", cycle.Type);
			change.Changes.Add("HCY_IS_DELETED", "N");

			return change;
		}
	}
}
