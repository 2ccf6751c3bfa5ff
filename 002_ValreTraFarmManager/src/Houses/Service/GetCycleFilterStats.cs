/*
 * Builds the option lists used to filter cycles. The read-only handler gets the houses by running
 * the houses request through Execute, queries suppliers of type 'C' sorted by name, and wraps both
 * in a CycleFilterStats. The request has no parameters, so every call returns the same full lists.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetCycleFilterStatsRequest : Request
    {

    }

    public class GetCycleFilterStatsRequestHandler : DatabaseRequestHandler<GetCycleFilterStatsRequest, GetCycleFilterStatsResponse>
    {
        public GetCycleFilterStatsRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetCycleFilterStatsResponse Handle(GetCycleFilterStatsRequest request)
        {
            var houses = Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest()).Houses;
            // Only suppliers with SUP_TYPE 'C' are listed, and UsedComposters gets all of them
            // whether or not any cycle refers to them.
            var suppliers = Database.Query<SupplierData>("SELECT DISTINCT Supplier.* FROM Supplier WHERE SUP_TYPE='C' ORDER BY SUP_NAME");
            var stats = new CycleFilterStats()
                {
                    Houses = houses,
                    UsedComposters = suppliers
                };

            return new GetCycleFilterStatsResponse { FilterStats = stats };
        }
    }

    public class GetCycleFilterStatsResponse : Response
    {
        public CycleFilterStats FilterStats { get; set; }
    }
}
