/*
 * Returns every packaging definition plus all packaging stock batches that still have quantity
 * remaining, linking each batch to its packaging. Packaging comes from the GetPackagingRequest
 * handler and is indexed by Guid, so the stock query's row callback can attach batches as they are
 * read.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Packaging.Data;

namespace ValreTra.FarmManager.Packaging.Service
{
    /// <summary>
    /// Returns all the stock of packaging
    /// </summary>
    public class GetPackagingStockRequest : Request
    {
    }
    
    /// <summary>
    /// Response to a GetPackagingStockRequest
    /// </summary>
    public class GetPackagingStockResponse : Response
    {
        public List<PackagingStockData> Stock
        {
            get;
            private set;
        }

        public List<PackagingData> Packaging
        {
            get;
            private set;
        }

        /// <summary>
        /// Both lists are fixed here, since the setters are private; the same PackagingData objects
        /// appear in Packaging and as the Packaging of stock batches.
        /// </summary>
        public GetPackagingStockResponse(List<PackagingStockData> stock, List<PackagingData> packaging)
        {
            Stock = stock;
            Packaging = packaging;
        }
    }

    public class GetPackagingStockRequestHandler : DatabaseRequestHandler<GetPackagingStockRequest, GetPackagingStockResponse>
    {
        public GetPackagingStockRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetPackagingStockResponse Handle(GetPackagingStockRequest request)
        {
            var lookup = new Dictionary<System.Guid, PackagingData>();

            var packaging = Execute<GetPackagingRequest, GetPackagingResponse>(new GetPackagingRequest()).Packaging;
            foreach (var pack in packaging)
            {
                // If two packaging rows shared a Guid, the later one would win.
                lookup[pack.Guid] = pack;
            }

            // Batches are read oldest first, so each packaging's Stock list is in ascending date
            // order. A batch with no matching packaging stays in the returned list with Packaging
            // unset.
            return new GetPackagingStockResponse(
                stock: Database.Query<PackagingStockData>("SELECT * FROM PackagingStock where PST_QUANTITY_REMAINING >0 order by PST_DATE asc", s =>
                {
                    PackagingData pack;
                    if (lookup.TryGetValue(s.PackagingGuid, out pack))
                    {
                        s.Packaging = pack;
                        pack.Stock.Add(s);
                    }
                }),
                packaging: packaging
            );
        }
    }
}
