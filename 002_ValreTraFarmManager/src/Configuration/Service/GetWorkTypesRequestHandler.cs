/*
 * Returns the list of work types, fetched through the cache under the key "WorkType" with
 * LoadWorkTypes as the loader. LoadWorkTypes reads the WorkType table sorted by name and indexes
 * each row by Guid as it arrives. It then uses that index to attach each work type's non-picking
 * work type. SaveWorkTypeRequestHandler removes the same key, so the next call here rebuilds the
 * list.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class GetWorkTypesRequestHandler : DatabaseRequestHandler<GetWorkTypesRequest, GetWorkTypesResponse>
	{
		private readonly ICache cache;

		public GetWorkTypesRequestHandler(IDatabase database, ICache cache) : base(database)
		{
            this.cache = cache;
            ReadOnly = true;
        }

		public override GetWorkTypesResponse Handle(GetWorkTypesRequest request)
		{
			const string cacheKey = "WorkType";

            var workTypes = cache.Get(cacheKey, LoadWorkTypes);

			var response = new GetWorkTypesResponse {WorkTypes = workTypes};

			return response;
		}

		private List<WorkTypeData> LoadWorkTypes()
        {
            var lookup = new Dictionary<Guid, WorkTypeData>();

			var workTypes =
				Database.Query<WorkTypeData>("SELECT * FROM WorkType order by WKT_NAME", wkt =>
				{
					// Dictionary.Add throws if two rows share a Guid, so the WorkType table must
					// hold unique Guids for the load to succeed.
					lookup.Add(wkt.Guid, wkt);
				});

            foreach (var w in workTypes)
            {
                // A null, empty or unknown link is set to null, so that no work type points at a
                // row that is not in the list.
                if (w.NonPickingWorktypeGuid == null || w.NonPickingWorktypeGuid == Guid.Empty || ! lookup.ContainsKey(w.NonPickingWorktypeGuid.Value))
                {
                    w.NonPickingWorktypeGuid = null;
                    continue;
                }
                
                w.NonPickingWorktype = lookup[w.NonPickingWorktypeGuid.Value];
            }

            return workTypes;
        }
	}
}
