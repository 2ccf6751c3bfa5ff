/*
 * Reads all Supplier rows in one read-only query, ordered by SUP_NAME, and returns them unchanged.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetSuppliersRequestHandler : DatabaseRequestHandler<GetSuppliersRequest, GetSuppliersResponse>
    {
        public GetSuppliersRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetSuppliersResponse Handle(GetSuppliersRequest request)
        {
            return new GetSuppliersResponse
            {
                Suppliers = Database.Query<SupplierData>("SELECT * FROM Supplier ORDER BY SUP_NAME", new object[] { })
            };
        }
    }
}
