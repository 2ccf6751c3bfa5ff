/*
 * Returns the product types of one ProductTypeType kind. The full ProductType table is fetched
 * through the cache under the key "ProductType", with the database query as the loader, and is
 * then filtered in memory by the requested kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using System.ComponentModel;
using ValreTra.FarmManager.Caching;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetProductTypesRequest : Request
    {
        public ProductTypeType Type { get; private set; }

        public GetProductTypesRequest(ProductTypeType type)
        {
            this.Type = type;
        }
    }

    public class GetProductTypesRequestHandler : DatabaseRequestHandler<GetProductTypesRequest, GetProductTypesResponse>
    {
        private readonly ICache cache;
        public GetProductTypesRequestHandler(IDatabase database, ICache cache)
            : base(database)
        {
            this.cache = cache;
            this.ReadOnly = true;
        }

        public override GetProductTypesResponse Handle(GetProductTypesRequest request)
        {
            var list = cache.Get<List<ProductType>>("ProductType", ()=>{ return Database.Query<ProductType>("SELECT * FROM ProductType order by PTT_CODE, PTT_DESCRIPTION "); });
            // Where keeps the code-then-description order of the cached list. ToList hands the
            // caller a new list instead of the one obtained from the cache.
            return new GetProductTypesResponse() { ProductTypes =list.Where(pt => pt.Type==request.Type).ToList() };
        }
    }

    public class GetProductTypesResponse : Response
    {
        public List<ProductType> ProductTypes { get; set; } 
    }
}
