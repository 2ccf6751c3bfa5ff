/*
 * Lists the distinct supplier names found on packaging stock records, sorted by name.
 */
using System.Linq;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Packaging.Data;

namespace ValreTra.FarmManager.Packaging.Service
{
    /// <summary>
    /// Request a list of known suppliers
    /// </summary>
    public class GetSuppliersRequest : Request
    {
    }

    public class GetSuppliersResponse : Response
    {
        /// <summary>
        /// Gets or sets the suppliers.
        /// </summary>
        /// <value>The suppliers.</value>
        public List<string> Suppliers
        {
            get;
            set;
        }
    }

    public class GetSuppliersRequestHandler : DatabaseRequestHandler<GetSuppliersRequest, GetSuppliersResponse>
    {
        public GetSuppliersRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetSuppliersResponse Handle(GetSuppliersRequest request)
        {
            // Only PST_SUPPLIER is selected, so the other fields of each PackagingStockData stay
            // at their defaults. DISTINCT leaves one row per name.
            var suppliers = Database.Query<PackagingStockData>("SELECT DISTINCT PST_SUPPLIER FROM PackagingStock");
            // OrderBy uses the default string comparer, which places a null supplier before all
            // names.
            return new GetSuppliersResponse()
            {
                Suppliers = suppliers.Select(s => s.Supplier).OrderBy(s => s).ToList()
            };
        }
    }
}
