/*
 * Lists a house's cycles in one read-only query, newest first by sequence year, then by sequence.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHouseCyclesRequestHandler : DatabaseRequestHandler<GetHouseCyclesRequest, GetHouseCyclesResponse>
    {
        public GetHouseCyclesRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetHouseCyclesResponse Handle(GetHouseCyclesRequest request)
        {
            // A cycle is dropped only when HCY_IS_DELETED equals "Y". The IS NULL test is needed
            // because in SQL, NULL <> 'Y' is not true.
            var cycles = Database.Query<HouseCycleData>("SELECT * FROM HouseCycle WHERE HCY_HSE_GUID=? AND (HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> ?) ORDER BY HCY_SEQUENCE_YEAR DESC, HCY_SEQUENCE DESC ",
                new object[] { request.House, "Y" });

            return new GetHouseCyclesResponse
            {
                Cycles = cycles
            };
        }
    }
}
