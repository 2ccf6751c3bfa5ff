/*
 * Returns the distinct HCY_TYPE values stored in HouseCycle as a list of strings, read through the
 * injected cache under the key "HouseCycle".
 */
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetCycleTypesRequest : Request
    {
    }

    public class GetCycleTypesRequestHandler : DatabaseRequestHandler<GetCycleTypesRequest, GetCycleTypesResponse>
    {
        private readonly ICache cache;
        
        public GetCycleTypesRequestHandler(IDatabase database, ICache cache) : base(database)
        {
            this.cache = cache;
            ReadOnly = true;
        }

        public override GetCycleTypesResponse Handle(GetCycleTypesRequest request)
        {
            // The lambda is what the cache is given to build the value: it selects each distinct
            // type and projects it to a string list, so how often the database is hit depends on
            // the ICache implementation.
            var result = new GetCycleTypesResponse
                {
                    Types = cache.Get("HouseCycle", () => Database.Query<HouseCycleData>("SELECT DISTINCT HCY_TYPE FROM HouseCycle").Select(c => c.Type).ToList())
                };
            return result;
        }
    }

    public class GetCycleTypesResponse : Response
    {
        public List<string> Types { get; set; }
    }
}
