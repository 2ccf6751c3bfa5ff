/*
 * Reads every bonus row tied to one work type in a read-only query. Each row is turned into a
 * bonus through WorkTypeBonusBuilder, and the list comes back sorted by description.
 */
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Configuration.Service
{
    internal class GetWorkTypeBonusesRequestHandler : DatabaseRequestHandler<GetWorkTypeBonusesRequest, GetWorkTypeBonusesResponse>
    {
        public GetWorkTypeBonusesRequestHandler(IDatabase database) : base(database)
        {
			ReadOnly = true;
        }

        public override GetWorkTypeBonusesResponse Handle(GetWorkTypeBonusesRequest request)
        {
			var bonuses = new List<IWorkTypeBonus>();

	        // The callback runs once per returned row. If no row matches, the list stays empty, so
	        // the response holds an empty list rather than null.
	        Database.Query<WorkTypeBonusData>("SELECT * FROM WorkTypeBonus where WTB_WKT_GUID=? ORDER BY WTB_DESCRIPTION", b => bonuses.Add(WorkTypeBonusBuilder.Build(b)), request.Guid);

			return new GetWorkTypeBonusesResponse { Bonuses = bonuses };
        }
    }
}
