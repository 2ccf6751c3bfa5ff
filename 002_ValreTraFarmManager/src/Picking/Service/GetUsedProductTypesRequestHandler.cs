/*
 * Returns the product types that products actually use. It loads the product types for the
 * request's Type and the active products, then keeps the distinct Type codes of products flagged
 * IsPicked. Each code that matches a loaded type adds that type once, in the order the codes are
 * first met.
 */
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{

    public class GetUsedProductTypesRequestHandler : DatabaseRequestHandler<GetUsedProductTypesRequest, GetUsedProductTypesResponse>
    {
        public GetUsedProductTypesRequestHandler(IDatabase database) : base(database)
        {
            // Only reads data, so the handler is marked ReadOnly.
            ReadOnly = true;
        }

        public override GetUsedProductTypesResponse Handle(GetUsedProductTypesRequest request)
        {
            var productTypesResponse = Execute<GetProductTypesRequest, GetProductTypesResponse>(new GetProductTypesRequest(request.Type));
            var productTypes = productTypesResponse.ProductTypes;
            var productsResponse = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest { ActiveOnly = true });
            var productSearch = from pt in productsResponse.Products where pt.IsPicked select pt.Type;
            var usedProductCodes = productSearch.Distinct();
            // ToDictionary throws if two loaded types share a Code.
            var typesLookup = productTypes.ToDictionary(t => t.Code);
            var newProductTypes = new List<ProductType>();
            foreach (var usedProductCode in usedProductCodes)
            {
                // Blank or whitespace codes are skipped, so they cannot match a type.
                if (!string.IsNullOrWhiteSpace(usedProductCode))
                {
                    ProductType productType;
                    if (typesLookup.TryGetValue(usedProductCode, out productType))
                    {
                        // Removing each matched type keeps the lookup's count equal to the types
                        // still unmatched.
                        typesLookup.Remove(usedProductCode);
                        newProductTypes.Add(productType);
                    }
                    // Once the count reaches zero, every loaded type has been found, so the
                    // remaining codes are not scanned.
                    if (typesLookup.Count == 0)
                    {
                        break;
                    }
                }
            }
            return new GetUsedProductTypesResponse { ProductTypes = newProductTypes };
        }
    }
}
