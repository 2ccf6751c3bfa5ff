/*
 * Returns contacts with their contact products attached, both lists held in the cache under
 * Contact and ContactProduct. Products are fetched first and grouped by contact guid, and the
 * contact list is then built from that grouping. LoadProducts clears the Contact entry whenever it
 * reloads, so contacts are rebuilt with the fresh product rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetContactsRequestHandler : DatabaseRequestHandler<GetContactsRequest, GetContactsResponse>
    {
        private readonly ICache cache;

        public GetContactsRequestHandler(IDatabase database, ICache cache) :
            base(database)
        {
            this.cache = cache;
        }

        public override GetContactsResponse Handle(GetContactsRequest request)
        {
            // This must come before the contact lookup: if products are reloaded, the Contact
            // entry is dropped first so the next line rebuilds it.
            var contactProducts = cache.Get("ContactProduct", LoadProducts).ToLookup(p => p.ContactGuid);
            var contacts = cache.Get("Contact", () => LoadContacts(contactProducts));

            if (request.ActiveOnly)
                contacts = contacts.Where(c => c.Active).ToList();

            return new GetContactsResponse { Contacts = contacts};
        }

        private List<ContactData> LoadContacts(ILookup<Guid, ContactProductData> contactProducts)
        {
            var list = Database.Query<ContactData>("SELECT * FROM Contact ORDER BY CON_REF", c =>
                {
                    // hook up products
                    if (contactProducts.Contains(c.Guid))
                    {
                        c.Products.AddRange(contactProducts[c.Guid]);
                    }
                    // ProductLookup groups the attached rows by product guid; it is built for
                    // every contact, and is empty when the contact has no products.
                    c.ProductLookup = c.Products.ToLookup(p => p.ProductGuid);
                });
            return list;
        }


        private List<ContactProductData> LoadProducts()
        {
            // Clear the contact cache as it relies on this data as well.
            cache.Remove("Contact");
            // Needed so we can join ContactProduct with Product to get the ProductName
            var response = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest{ActiveOnly = true});
            var products = response.Products.ToDictionary(p => p.Guid);
            // The trailing true is passed for the CPR_ACTIVE placeholder, and each row is matched
            // to an active product for its name, weight and order; rows with no active product are
            // marked inactive.
            return Database.Query<ContactProductData>("SELECT * FROM ContactProduct WHERE CPR_ACTIVE=? ", cp =>
            {
                ProductData product;
                if (products.TryGetValue(cp.ProductGuid, out product))
                {
                    cp.ProductName = product.Name;
                    cp.UnitWeight = product.Weight;
                    cp.ProductOrder = product.Order;
                    cp.Active = product.Active;
                    cp.Product = product;
                }
                else
                {
                    // it's lost.... 
                    cp.Active = false;
                }
            }, true);
        }
    }
}
