/*
 * Loads every packaging definition together with its links to active products, wiring them into a
 * graph. In that graph each link points to its packaging and its product, and both ends list the
 * link. Active products come first through the GetProductsRequest handler and fill two lookups.
 * The link query then discards links to products not in that set and groups the rest by packaging,
 * and the packaging query attaches those groups. The steps must run in this order because each row
 * callback reads dictionaries filled by the step before it.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;

namespace ValreTra.FarmManager.Packaging.Service
{
    /// <summary>
    /// Retrieve packaging
    /// </summary>
    public class GetPackagingRequest : Request
    {
    }

    public class GetPackagingResponse : Response
    {
        /// <summary>
        /// Gets or sets the packaging.
        /// </summary>
        /// <value>The packaging.</value>
        public List<PackagingData> Packaging
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the products.
        /// </summary>
        /// <value>The products.</value>
        public List<ProductData> Products
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Retrieve products
    /// </summary>
    public class GetPackagingRequestHandler : DatabaseRequestHandler<GetPackagingRequest, GetPackagingResponse>
    {
        public GetPackagingRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetPackagingResponse Handle(GetPackagingRequest request)
        {
            var productLookup = new Dictionary<Guid, ProductData>();
            // Holds each product's own PackagingLinks collection, so adding to an entry here fills
            // the product object itself.
            var productLinks = new Dictionary<Guid, ICollection<PackagingProductLinkData>>();

            //first work out which linked products are actually real
            var products = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest { ActiveOnly = true }).Products;
            foreach (var product in products)
            {
                productLookup[product.Guid] = product;
                productLinks[product.Guid] = product.PackagingLinks;
            }

            var links = new Dictionary<Guid, List<PackagingProductLinkData>>();
            // The callback runs once per row; a link whose product is not among the active
            // products is skipped, so it appears on neither the product nor the packaging.
            Database.Query<PackagingProductLinkData>("SELECT * FROM PackagingProductLink", (p) =>
            {
                if (!productLookup.ContainsKey(p.ProductGuid))
                {
                    return;
                }

                List<PackagingProductLinkData> pLinks;
                if (!links.TryGetValue(p.PackagingGuid, out pLinks))
                {
                    pLinks = new List<PackagingProductLinkData>();
                    links[p.PackagingGuid] = pLinks;
                }
                // The key is always present, because productLookup and productLinks are filled
                // together for the same products and the check above passed.
                productLinks[p.ProductGuid].Add(p);
                pLinks.Add(p);
                p.Product = productLookup[p.ProductGuid];
            });

            //set up the packaging
            var packaging = Database.Query<PackagingData>("SELECT * FROM Packaging ORDER BY PAK_DESCRIPTION", (p) =>
            {
                List<PackagingProductLinkData> pLinks;
                // Packaging with no kept link gets nothing attached here.
                if (links.TryGetValue(p.Guid, out pLinks))
                {
                    foreach (var link in pLinks)
                    {
                        link.Packaging = p;
                        p.ProductLinks.Add(link);
                    }
                }
            });

            // The packaging list is in description order, and Products holds the same active
            // product objects the links now point to.
            return new GetPackagingResponse()
            {
                Packaging = packaging,
                Products = products
            };
        }
    }
}
