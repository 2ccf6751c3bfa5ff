/*
 * Returns products, optionally only the active or only the deactivated ones. The full list comes
 * from the cache under "Product", with LoadProducts as the loader. LoadProducts reads products in
 * PRD_ORDER and tags each with its newest product audit, which is itself cached under
 * "ProductAudit". Handle then filters or copies the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Caching;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetProductsRequest : Request
    {  
        public bool ActiveOnly { get; set; }
        public bool? DeactivatedOnly { get; set; }
    }

    public class GetProductsRequestHandler : DatabaseRequestHandler<GetProductsRequest, GetProductsResponse>
    {
        private readonly ICache cache;
        public GetProductsRequestHandler(IDatabase database, ICache cache)
            : base(database)
        {
            this.cache = cache;
            this.ReadOnly = true;
        }
        
        public override GetProductsResponse Handle(GetProductsRequest request)
        {
        
            var list = cache.Get<List<ProductData>>("Product",LoadProducts);
            
            // ActiveOnly takes precedence over DeactivatedOnly, and a null DeactivatedOnly counts
            // as false. With neither set, all products come back in a fresh copy, so the caller
            // never holds the list instance returned by the cache.
            if (request.ActiveOnly)
            {
                list = list.Where(prd => prd.Active).ToList();
            }
            else if(request.DeactivatedOnly.GetValueOrDefault())
            {
                list = list.Where(prd => prd.Active == false).ToList();
            }
            else
            {
                list = new List<ProductData>(list);
            }
            return new GetProductsResponse() { Products = list };
        }

        private List<ProductData> LoadProducts()
        {
            var list = Database.Query<ProductData>("SELECT Product.* FROM Product ORDER BY PRD_ORDER");
            var productAuditLookup = LoadAuditData();
            foreach (var d in list)
            {
                if (productAuditLookup.Contains(d.Guid))
                {
                    // Audit rows are sorted newest start date first, and ToLookup keeps that
                    // order, so the first entry is the audit with the latest PRA_START_DATE.
                    // Products with no audit rows keep their default ProductAuditGuid.
                    var pa = productAuditLookup[d.Guid].FirstOrDefault();
                    if (pa != null)
                    {
                        d.ProductAuditGuid = pa.Guid;
                    }
                }
            }
            return list;
        }

        private ILookup<Guid, ProductAuditData> LoadAuditData()
        {
            return cache.Get<List<ProductAuditData>>("ProductAudit", () => { return Database.Query<ProductAuditData>("SELECT * FROM ProductAudit ORDER BY PRA_START_DATE DESC"); }).ToLookup(a => a.ProductGuid);
        }
    }

    public class GetProductsResponse : Response
    {
        public List<ProductData> Products { get; set; } 
    }
}
