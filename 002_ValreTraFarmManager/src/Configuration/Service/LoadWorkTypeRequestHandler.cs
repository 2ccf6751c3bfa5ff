/*
 * Gathers everything needed to edit one work type. It reads the WorkType row by Guid and its rows
 * from WorkTypeBreak. It gets the bonuses through a nested GetWorkTypeBonusesRequest and the full
 * work type list through GetWorkTypesRequest. The non-picking work type is fetched straight from
 * the database instead of from the cached list, and only when its Guid is present and not empty.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class LoadWorkTypeRequestHandler : DatabaseRequestHandler<LoadWorkTypeRequest, LoadWorkTypeResponse>
	{
		public LoadWorkTypeRequestHandler(IDatabase database) : base(database)
		{
		}

		public override LoadWorkTypeResponse Handle(LoadWorkTypeRequest request)
		{
            var workType = Database.Get<WorkTypeData>(request.Guid);

			var breaks =
				Database.Query<WorkTypeBreakData>("SELECT * FROM WorkTypeBreak where BRK_WKT_GUID=?",
					request.Guid);

            var getWorkTypeBonusesResponse = Execute(new GetWorkTypeBonusesRequest(request.Guid));
            var bonus = getWorkTypeBonusesResponse.Bonuses;
			
            if (workType.NonPickingWorktypeGuid.HasValue)
			{
				if (workType.NonPickingWorktypeGuid.Value != Guid.Empty)
				{
					workType.NonPickingWorktype = Database.Get<WorkTypeData>(workType.NonPickingWorktypeGuid.Value);
				}
			}

            var getWorkTypesResponse = Execute(new GetWorkTypesRequest());

            // The response constructor throws ArgumentNullException if the bonus or break list is
            // null. It accepts a null work type list.
            var response = new LoadWorkTypeResponse(workType, bonus, breaks, getWorkTypesResponse.WorkTypes);

			return response;
		}
	}
}
