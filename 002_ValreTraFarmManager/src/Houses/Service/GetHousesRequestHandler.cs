/*
 * Returns houses sorted by name through the cache key "House", with the table query as the value
 * factory, and can filter out inactive ones.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Caching;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHousesRequestHandler : DatabaseRequestHandler<GetHousesRequest, GetHousesResponse>
    {
        private readonly ICache cache;

        public GetHousesRequestHandler(IDatabase database, ICache cache) : base(database)
        {
            this.cache = cache;
            ReadOnly = true;
        }

        public override GetHousesResponse Handle(GetHousesRequest request)
        {
            var houses = cache.Get("House", () => Database.Query<HouseData>("SELECT * FROM House ORDER BY HSE_NAME", (h) =>
            {
                // A blank Active flag becomes "Y" as each row is read, so the cached rows and the
                // filter treat it as active.
                if (String.IsNullOrWhiteSpace(h.Active))
                {
                    h.Active = "Y";
                }

                return;
            }));

            // Only the exact value "N" is excluded; any other flag passes.
            if(request.ActiveOnly)
            {
                return new GetHousesResponse 
                {
                    Houses = houses.Where(h=>h.Active!="N").ToList() 
                };
            }

            return new GetHousesResponse
            {
                Houses = houses
            };
        }
    }
}
